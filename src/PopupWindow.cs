/*
 * Shows one shared dialog with a title, a message and one or two buttons, fading it in and out
 * over 0.3 seconds. On first use the static Show overloads take a window already in the scene or
 * build one from the Resources prefab; ShowWindow then rewires the buttons and starts the fade. A
 * dialog opened while another is showing reuses the same object and replaces its text and
 * callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Dordevel;
using UnityEngine.Events;

public class PopupWindow : MonoBehaviour
{
    /// <summary>
    /// Cleared in OnDestroy, so the next Show finds or creates a fresh window.
    /// </summary>
    private static PopupWindow instance;
    /// <summary>
    /// Set when a fade starts, not when it ends, so it reads true during the fade-in and false
    /// during the fade-out.
    /// </summary>
    public bool isActive { get; private set; }

    public Text HeadText;
    public Text Message;
    public Button ConfirmButton;
    public Button RejectButton;
    public Text ConfirmButtonText;
    public Text RejectButtonText;


    Tween _showTween;

    public Action OnShow;
    public Action OnHide;

    private CanvasGroup _canvasGroup;


    private static void GenerateWindow()
    {
        instance = FindObjectOfType<PopupWindow>();
        if (instance == null)
        {
            instance = Instantiate(Resources.Load("Prefab/PopupWindow") as GameObject).GetComponent<PopupWindow>();
        }
        instance.Init();
    }

    public static void HideStatic()
    {
        if (instance != null)
            instance.Hide();
    }

    /// <summary>
    /// Leaves the window hidden and fully transparent, so the first Show fades in from zero.
    /// </summary>
    public void Init()
    {
        _canvasGroup = GetComponent<CanvasGroup>();
        if (_canvasGroup == null)
            _canvasGroup = gameObject.AddComponent<CanvasGroup>();
        isActive = false;
        _canvasGroup.alpha = 0;
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
        // Killing the running fade stops a pending Hide from deactivating the object after this
        // Show.
        if (_showTween != null)
            _showTween.Kill();

        // SetUpdate(true) makes the fade ignore Time.timeScale, so it still runs while the game is
        // paused.
        _showTween = _canvasGroup.DOFade(1, 0.3f).SetUpdate(true).OnComplete(() =>
                                                                              {
                                                                                  if (OnShow != null)
                                                                                      OnShow();
                                                                              });
        isActive = true;
    }

    public void Hide()
    {
        if (_showTween != null)
            _showTween.Kill();
        _showTween = _canvasGroup.DOFade(0, 0.3f).SetUpdate(true).OnComplete(() =>
                                                                             {
                                                                                 if (OnHide != null)
                                                                                     OnHide();
                                                                                 gameObject.SetActive(false);
                                                                             });
        isActive = false;
    }

    public static void Show(string title, string message, int buttons = 1, UnityAction confirmAction = null, UnityAction rejectAction = null)
    {
        if (instance == null)
            GenerateWindow();
        instance.ShowWindow(title, message, buttons, confirmAction, string.Empty, rejectAction, string.Empty);

    }

    public static void Show(string title, string message, string confirmText, string rejectText, int buttons = 1, UnityAction confirmAction = null, UnityAction rejectAction = null)
    {
        if (instance == null)
            GenerateWindow();
        instance.ShowWindow(title, message, buttons, confirmAction, confirmText, rejectAction, rejectText);

    }

    private void ShowWindow(string title, string message, int buttons, UnityAction confirmAction, string confirmText, UnityAction rejectAction, string rejectText)
    {
        HeadText.text = title;
        Message.text = message;
        RejectButton.gameObject.SetActive(buttons > 1);
        // Old listeners are removed so that callbacks from an earlier dialog never fire.
        ConfirmButton.onClick.RemoveAllListeners();
        RejectButton.onClick.RemoveAllListeners();
        // With no action, a button just hides the window. A supplied action replaces that, so it
        // must call Hide or HideStatic itself to close the dialog.
        ConfirmButton.onClick.AddListener(confirmAction == null ? Hide : confirmAction);
        RejectButton.onClick.AddListener(rejectAction == null ? Hide : rejectAction);
        ConfirmButtonText.text = confirmText == string.Empty ? Localizator.s("ok").ToUpper() : confirmText;
        RejectButtonText.text = rejectText == string.Empty ? Localizator.s("cancel").ToUpper() : rejectText;
        Show();

        // The click sound is added after the action, so it plays after the action runs.
        ConfirmButton.onClick.AddListener(() =>
        {
            SoundManager.Play("click", false);
        });

        RejectButton.onClick.AddListener(() =>
        {
            SoundManager.Play("click", false);
        });
    }

    void OnDestroy()
    {
        instance = null;
    }
}
