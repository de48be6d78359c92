/*
 * The training ground's offer to lower the graphics when the frame rate is low. Init starts an
 * FPSChecker on an object of its own (it runs while the offer is hidden); isFpsLow reads its
 * average. Show fades the offer in (unscaled time); Optimize lowers every quality setting one
 * step and closes, Hide closes without change; closing runs OnHide.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class TutorialGraphicsOptimize : MonoBehaviour
{
    private const float LOW_FPS = 25f;

    public Action OnHide;

    public bool Active { get; private set; }

    public bool isFpsLow
    {
        get { return _fpsChecker.FPS != null && _fpsChecker.AvgFPS < LOW_FPS; }
    }

    private FPSChecker _fpsChecker;
    private CanvasGroup _canvasGroup;
    private Tween _showTween;

    public void Init()
    {
        _fpsChecker = new GameObject("FPSChecker").AddComponent<FPSChecker>();
        _canvasGroup = GetComponent<CanvasGroup>();
        if (_canvasGroup == null)
        {
            _canvasGroup = gameObject.AddComponent<CanvasGroup>();
        }
        _canvasGroup.alpha = 0f;
        Active = false;
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
        if (_showTween != null)
        {
            _showTween.Kill();
        }
        _showTween = _canvasGroup.DOFade(1f, 0.3f).SetUpdate(true);
        Active = true;
    }

    public void Optimize()
    {
        foreach (QualityWindow.QualityField.QualityType type in Enum.GetValues(typeof(QualityWindow.QualityField.QualityType)))
        {
            QualityWindow.SetSettingStatic(type, LowerIndex(QualityWindow.GetSettingStatic(type)));
        }
        Hide();
    }

    /// <summary>
    /// One quality step below the given index, never below 0.
    /// </summary>
    public static int LowerIndex(int index)
    {
        return index > 0 ? index - 1 : 0;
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
