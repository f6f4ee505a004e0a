/*
 * Fades the ambient track on start and after every scene load, taking the clip from GameManager.
 * Each request stops any running blend and starts a new one. The blend fades the current clip out
 * in 0.1 steps every 0.1 s, swaps the clip, and fades it back in the same way. A null ambient clip
 * leaves the source without a clip.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MusicManager : MonoBehaviour
{
    private AudioSource curSource;
    private AudioSource nextSource;

    private IEnumerator blendCoroutine;

    void Start()
    {
        curSource = GetComponent<AudioSource>();
        SceneManager.sceneLoaded += SceneLoaded;

        UpdateAmbient();
    }

    private void SceneLoaded(Scene scene, LoadSceneMode mode)
    {
        UpdateAmbient();
    }

    private void UpdateAmbient()
    {
        if (blendCoroutine != null)
            StopCoroutine(blendCoroutine);
        blendCoroutine = Blend();
        StartCoroutine(blendCoroutine);
    }

    private IEnumerator Blend()
    {
        float volumeStep = 0.1f;
        float timeStep = 0.1f;

        if (curSource.clip != null)
        {
            // About ten steps of 0.1, so roughly one second to fade out.
            while (curSource.volume > 0)
            {
                curSource.volume -= volumeStep;
                yield return new WaitForSeconds(timeStep);
            }
        }
        // switch
        curSource.clip = Singleton<GameManager>.instance.ambientMusic;
        if (curSource.clip == null)
            yield break;
        // The volume is reset to zero so the new clip fades in even when the fade-out was skipped
        // for lack of a clip.
        curSource.volume = 0f;
        curSource.Play();

        while (curSource.volume < 1f)
        {
            curSource.volume += volumeStep;
            yield return new WaitForSeconds(timeStep);
        }
    }
}
