/*
 * Turns a linear slider value into decibels for the mixer's ScoreMasterVolume parameter.
 */
using UnityEngine;
using UnityEngine.Audio;

public class VolumeChangeController : MonoBehaviour
{
    public AudioMixer mixer;

    public void SetLogrithmicVolumeValue(float value)
    {
        mixer.SetFloat("ScoreMasterVolume", Mathf.Log10(value) * 20);
    }
}
