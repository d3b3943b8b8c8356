/*
 * Fades one music layer's AudioSource in or out in steps of 0.1 every 0.05 seconds, so a full fade
 * takes about half a second. Starting either fade first stops the opposite one, so the two never
 * run together.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScoreLayerController : MonoBehaviour
{
    public bool playAtStart;
    [Range(0, 1)]
    public float volumeOverride;
    AudioSource audioS;
    // Start is called before the first frame update
    void Start()
    {
        audioS = GetComponent<AudioSource>();
        if (playAtStart)
        {
            // A volumeOverride of zero means full volume.
            audioS.volume = volumeOverride == 0 ? 1f : volumeOverride;
        }
        else
        {
            audioS.volume = 0;
        }
    }

    IEnumerator FadeIn()
    {
        while (audioS.volume < 1)
        {
            audioS.volume += 0.1f;
            yield return new WaitForSeconds(0.05f);
        }
    }

    IEnumerator FadeOut()
    {
        while (audioS.volume > 0)
        {
            audioS.volume -= 0.1f;
            yield return new WaitForSeconds(0.05f);
        }
    }

    public void SetLayer(bool state)
    {
        if (state)
        {
            // Coroutines are started and stopped by name, so these strings must match the method
            // names.
            StopCoroutine("FadeOut");
            StartCoroutine("FadeIn");
        }
        else
        {
            StopCoroutine("FadeIn");
            StartCoroutine("FadeOut");
        }
    }

    public void FadeToggle()
    {
        // Any volume below 1, even mid-fade, fades in; only full volume fades out.
        if (audioS.volume < 1)
        {
            StopCoroutine("FadeOut");
            StartCoroutine("FadeIn");
        }
        else
        {
            StopCoroutine("FadeIn");
            StartCoroutine("FadeOut");
        }
    }
}
