using System.Collections;
using UnityEngine;

namespace Blaze
{
    public static class AudioSourceExtensions
    {
        /// <summary>
        /// Lowers the volume to 0 over duration, run by a MonoBehaviour on the source's object, then
        /// stops the source and puts its volume back for its next use.
        /// </summary>
        public static void FadeOut(this AudioSource audioSource, float duration)
        {
            audioSource.GetComponent<MonoBehaviour>().StartCoroutine(FadeOutRoutine(audioSource, duration));
        }

        private static IEnumerator FadeOutRoutine(AudioSource audioSource, float duration)
        {
            float volume = audioSource.volume;
            for (float time = 0; time < duration; time += Time.deltaTime)
            {
                audioSource.volume = volume * (1 - time / duration);
                yield return null;
            }
            audioSource.Stop();
            audioSource.volume = volume;
        }
    }
}
