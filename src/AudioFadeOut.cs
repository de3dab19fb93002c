using System.Collections;
using UnityEngine;

/// <summary>
/// Fades an AudioSource out and back in. The first volume FadeOut sees is stored once and used from
/// then on as the target level for every fade-in.
/// </summary>
public static class AudioFadeOut
{
    private static float tmpVolum = -1f;

    public static IEnumerator FadeOut(AudioSource audioSource, float FadeTime)
    {
        float startVolume = audioSource.volume;
        // -1 means no volume stored yet; once set, it never changes.
        if (tmpVolum == -1f)
        {
            tmpVolum = startVolume;
        }

        while (audioSource.volume > 0)
        {
            audioSource.volume -= startVolume * Time.deltaTime / FadeTime;
            yield return null;
        }

        // Once silent the source is stopped and its volume put back to the starting level; a
        // caller that stops the coroutine early skips this.
        audioSource.Stop();
        audioSource.volume = startVolume;
    }

    public static IEnumerator FadeIn(AudioSource audioSource, float FadeTime)
    {
        audioSource.volume = 0f;
        audioSource.Play();

        while (audioSource.volume < tmpVolum)
        {
            // Scaled by the target level, like FadeOut, so the fade-in takes FadeTime.
            audioSource.volume += tmpVolum * Time.deltaTime / FadeTime;
            yield return null;
        }

        audioSource.volume = tmpVolum;
        // Switches the dance radio collider back on, so this coroutine is tied to
        // DanceUIController.Instance.
        DanceUIController.Instance.radio.GetComponent<BoxCollider2D>().enabled = true;
    }
}
