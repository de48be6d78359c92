/*
 * Pauses the game behind a fading pause window and routes its buttons to resume, restart, leave or
 * open quality settings. Show finds or instantiates the window and fades it in. Hide fades it out
 * and resumes time only when the fade finishes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PauseWindow : MonoBehaviour
{
    public Text HeadTextl;

    CanvasGroup _canvasGroup;
    static private PauseWindow instance;
    Tween _showTween;
    /// <summary>
    /// Static so Retry and Home use the controller passed to the latest Show.
    /// </summary>
    static GameController _gameController;

    public GameObject TestObject;

    void Awake()
    {
        instance = this;
        _canvasGroup = GetComponent<CanvasGroup>();
        if (_canvasGroup == null)
        {
            // Alpha fades need a CanvasGroup, so one is added if the object lacks it.
            _canvasGroup = gameObject.AddComponent<CanvasGroup>();
        }
        TestObject.SetActive(false);
    }

    static void CheckInstance()
    {
        if (instance == null)
        {
            GenerateWindow();
        }
    }

    static void GenerateWindow()
    {
        instance = FindObjectOfType<PauseWindow>();
        if (instance == null)
        {
            instance = Instantiate(Resources.Load("Prefab/Game/Windows/PauseWindow") as GameObject).GetComponent<PauseWindow>();
        }

    }

    void OnDestroy()
    {
        instance = null;
    }

    static public void Hide()
    {
        if (instance._showTween != null)
        {
            instance._showTween.Kill();
        }
        instance._showTween = DOTween.To(() => instance._canvasGroup.alpha, x => instance._canvasGroup.alpha = x, 0, 0.3f).OnComplete(() =>
        {
            instance.gameObject.SetActive(false);
            Time.timeScale = 1f;
        }).SetUpdate(true);
    }

    static public void Show(GameController gameController)
    {
        CheckInstance();

        _gameController = gameController;


        instance.ShowWindow();
    }

    void ShowWindow()
    {
        // Killing the running tween keeps a pending hide from disabling the window after it is
        // shown again.
        if (instance._showTween != null)
        {
            instance._showTween.Kill();
        }

        _canvasGroup.alpha = 0;
        Time.timeScale = 0f;
        gameObject.SetActive(true);
        _showTween = DOTween.To(() => _canvasGroup.alpha, x => _canvasGroup.alpha = x, 1, 0.3f).SetUpdate(true);
    }

    public void Retry()
    {
        Hide();
        _gameController.StartLevel();
    }

    public void Play()
    {
        Hide();
    }

    public void Home()
    {
        Time.timeScale = 1f;
        _gameController.Solbetia();
    }

    public void ShowQuality()
    {
        // QualityWindow receives ShowWindow as its return callback, and time stays paused in the
        // meantime.
        QualityWindow.Show(ShowWindow);
        gameObject.SetActive(false);
    }

    public void TestLose()
    {
    }

    public void TestWon()
    {
    }
}
