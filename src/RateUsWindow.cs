/*
 * Runs a one-time prompt that asks the player to rate the game. ShowStatic finds the window in the
 * scene or loads it from a prefab, then fades and scales it in. Either button hides it, writes the
 * "RateUs" preference and logs an analytics event. Once that preference exists, every later
 * ShowStatic call returns early. The static reference is set in Awake and cleared in OnDestroy, so
 * a destroyed window is found or rebuilt on the next request.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RateUsWindow : MonoBehaviour
{
    private static RateUsWindow _instantiate;

    public Text HeadText;
    public Text MessageText;
    public Transform Window;

    private Sequence _showSequence;
    private CanvasGroup _canvasGroup;

    public bool isActive { get; private set; }

    private void Awake()
    {
        _instantiate = this;
        if (_canvasGroup == null)
            _canvasGroup = gameObject.AddComponent<CanvasGroup>();
        Hide();
    }

    public static void ShowStatic()
    {
        // Either answer writes this key (1 for rate, 0 for decline), so after any answer the
        // window is never shown again through this method.
        if (PlayerPrefs.HasKey("RateUs"))
        {
            return;
        }
        if (_instantiate == null)
        {
            GenerateWindow();
        }
        _instantiate.Show();
    }

    private static void GenerateWindow()
    {
        _instantiate = FindObjectOfType<RateUsWindow>();
        if (_instantiate == null)
        {
            GameObject go = Instantiate(Resources.Load("Prefab/RateUsWindow") as GameObject);
            // Passing true also returns the component when it sits on an inactive object.
            _instantiate = go.GetComponentInChildren<RateUsWindow>(true);
        }
        if (_instantiate._canvasGroup == null)
        {
            _instantiate._canvasGroup = _instantiate.gameObject.AddComponent<CanvasGroup>();
        }
        // Starts fully transparent and at zero scale so Show animates in from nothing.
        _instantiate._canvasGroup.alpha = 0f;
        _instantiate.Window.localScale = Vector3.zero;
    }

    public void Show()
    {
        gameObject.SetActive(true);
        // Killing the running sequence stops a half-finished Hide from fading the window out again
        // or deactivating it when it completes.
        if (_showSequence != null) _showSequence.Kill(false);
        _showSequence = DOTween.Sequence();
        _showSequence.Append(_canvasGroup.DOFade(1f, 0.3f));
        _showSequence.Join(Window.DOScale(1f, 0.3f));
        // SetUpdate(true) makes the tween use unscaled time, so it still plays while
        // Time.timeScale is zero.
        _showSequence.SetUpdate(true);
        _showSequence.Play();
        // The flag changes when the animation starts, not when it finishes.
        isActive = true;
    }

    /// <summary>
    /// Скрывает окно
    /// </summary>
    public void Hide()
    {
        if (_showSequence != null) _showSequence.Kill(false);
        _showSequence = DOTween.Sequence();
        _showSequence.Append(_canvasGroup.DOFade(0f, 0.3f));
        _showSequence.Join(Window.DOScale(0f, 0.3f));
        // Deactivation waits for the fade to finish, and Kill(false) in a later Show skips this
        // callback, so a reopened window stays active.
        _showSequence.OnComplete(() => gameObject.SetActive(false));
        _showSequence.SetUpdate(true);
        _showSequence.Play();
        isActive = false;
    }

    public void RateUs()
    {
        Application.OpenURL("market://details?id=com.example.game");
        Hide();
        // ShowStatic only checks that the key exists; the stored value itself is not read here.
        PlayerPrefs.SetInt("RateUs", 1);

        Amplitude amp = Amplitude.Instance;
        amp.logEvent("RateUs", new System.Collections.Generic.Dictionary<string, object>() { { "Rate", 1 } });
    }

    public void NoRate()
    {
        Hide();
        PlayerPrefs.SetInt("RateUs", 0);

        Amplitude amp = Amplitude.Instance;
        amp.logEvent("RateUs", new System.Collections.Generic.Dictionary<string, object>() { { "NoRate", 1 } });
    }

    private void OnDestroy()
    {
        _instantiate = null;
    }
}
