using UnityEngine;
using System.Collections;

﻿public class AudioController : MonoBehaviour
{
    public static void FadeOut(AudioSource source)
    {
        GameManager.manager.StartCoroutine(FadeOut_(source));        
    }

    public static IEnumerator FadeOut_(AudioSource source)
    {
        if (!source) { yield break; }
        float startVolume = source.volume;

        while (source != null && source.volume > 0)
        {
            source.volume -= 0.1f;
            yield return null;
        }

        if (source)
        {
            source.Stop();
            source.volume = startVolume;
        }
    }

    public static void FadeOutAndPlayOneShot(AudioSource source, AudioClip clip, float volumeScale=1)
    {
        GameManager.manager.StartCoroutine(FadeOutAndPlayOneShot_(source, clip, volumeScale));
    }

    public static IEnumerator FadeOutAndPlayOneShot_(AudioSource source, AudioClip clip, float volumeScale)
    {     
        if (!source) { yield break; }

        yield return FadeOut_(source);

        if (source)
        {
            source.PlayOneShot(clip, volumeScale);
        }
    }
}
