/*
 * A tutorial or mission speech bubble (also used as a bare pointer). Show fades it in over 0.3 s
 * in unscaled time, then runs OnShowed; Hide (also the bubble's tap) fades it out, deactivates it
 * and runs OnHide. Hide on a closed bubble does nothing.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TutorialMessage : MonoBehaviour
{
    public Text Message;

    public Action OnHide;
    public Action OnShowed;

    public bool Active { get; private set; }

    private CanvasGroup _canvasGroup;
    private Tween _showTween;

    /// <summary>
    /// Leaves the bubble closed; a given text is kept for a later Show().
    /// </summary>
    public void Init(string message = null)
    {
        _canvasGroup = GetComponent<CanvasGroup>();
        if (_canvasGroup == null)
        {
            _canvasGroup = gameObject.AddComponent<CanvasGroup>();
        }
        if (message != null)
        {
            Message.text = message;
        }
        if (_showTween != null)
        {
            _showTween.Kill();
        }
        _canvasGroup.alpha = 0f;
        Active = false;
        gameObject.SetActive(false);
    }

    public void Show(string message)
    {
        Message.text = message;
        Show();
    }

    public void Show()
    {
        gameObject.SetActive(true);
        if (_showTween != null)
        {
            _showTween.Kill();
        }
        _showTween = _canvasGroup.DOFade(1f, 0.3f).SetUpdate(true).OnComplete(() =>
        {
            if (OnShowed != null)
            {
                OnShowed();
            }
        });
        Active = true;
    }

    public void Hide()
    {
        if (!Active)
        {
            return;
        }
        Active = false;
        if (_showTween != null)
        {
            _showTween.Kill();
        }
        _showTween = _canvasGroup.DOFade(0f, 0.3f).SetUpdate(true).OnComplete(() =>
        {
            gameObject.SetActive(false);
            if (OnHide != null)
            {
                OnHide();
            }
        });
    }
}
