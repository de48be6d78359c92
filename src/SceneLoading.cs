/*
 * Runs the loading screen: it logs a level-start event, shows a loading note, loads
 * StaticData.CurrentScene asynchronously and fills a progress bar each frame until the load
 * finishes. When the loader is destroyed, it logs a level-loaded event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneLoading : MonoBehaviour
{
    public Image loadingBar;
    public Text NoteText;
    public Image LoadingCircle;

    public float LoadingCircleSpeed = 190.4762f;

    private AsyncOperation loading;


    private void Awake()
    {
        // StaticData.Init runs first because StaticData.CurrentScene is read in Start.
        StaticData.Init();
        LoadingCircle.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sets up quality for any scene other than the loader, passing true only for the scene named
    /// "Solbetia".
    /// </summary>
    private static void SceneManager_activeSceneChanged(Scene scene, LoadSceneMode mode)
    {
        if (scene.name != "LoadScene")
            QualityWindow.QualityInit((scene.name == "Solbetia"));
    }

    float secondHalfLoading = 0;
    float startTime;
    float midTime;

    IEnumerator Start()
    {
        secondHalfLoading = 0;
        startTime = Time.realtimeSinceStartup;

        Amplitude.Instance.logEvent("Level Start", new Dictionary<string, object> { { "Level", StaticData.CurrentScene } });


        int tutorStep = PlayerPrefs.GetInt("SolbetiaTutorial", 0);
        // While the tutorial step is not 1 and below 6, the first note is always shown; e.g. step
        // 0 shows note 0, while step 1 or 6 shows a random note.
        if (tutorStep != 1 && tutorStep < 6)
            NoteText.text = Localizator.s(LoadingNote.Instant.Notes[0]);
        else
            NoteText.text = Localizator.s(LoadingNote.Instant.Notes[Random.Range(0, LoadingNote.Instant.Notes.Length)]);



        // Uses the default single-scene mode, so the loading scene is unloaded when the target
        // scene activates, and that is what triggers OnDestroy.
        loading = SceneManager.LoadSceneAsync(StaticData.CurrentScene);
        yield return ProgressCoroutine();
    }

    /// <summary>
    /// Loads a scene and only waits for it; no bar is updated here.
    /// </summary>
    private IEnumerator LoadLevelWithProgress(string level)
    {
        AsyncOperation async = SceneManager.LoadSceneAsync(level);

        while (!async.isDone)
        {
            yield return null;
        }
    }

    private static bool loaded;

    IEnumerator ProgressCoroutine()
    {
        // Unity reports progress up to 0.9 while loading and reaches 1 only on activation, so at
        // 0.9 the bar is set to 0.9 / 0.9 = 1; below that, the raw value is shown.
        while (!loading.isDone)
        {
            // m_Progress is internal in UnityEngine hence we have to use 0.9 as shown in the following.
            if (loading.progress >= 0.9f)
            {
                    loadingBar.fillAmount = loading.progress / 0.9f;
            }
            else
                loadingBar.fillAmount = loading.progress;

            yield return null;
        }
        yield return loading;
    }

    /// <summary>
    /// Runs when the new scene replaces the loader, so this event marks the end of the load.
    /// </summary>
    void OnDestroy()
    {
        Amplitude.Instance.logEvent("Level Loaded", new Dictionary<string, object> { { "Level", StaticData.CurrentScene } });
    }
}
