/*
 * Shows a warning window with a header that pulses. The first Show only displays the text and can
 * hide it after time seconds. The second Show counts down in minutes and seconds, calls the
 * callback when it reaches zero, and then hides the window. ShowWindow kills all running tweens
 * first, so repeated calls start again cleanly.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class WarningMessage : MonoBehaviour 
{
	public CanvasGroup
		Window,
		WarningHead;

    public Text
        Message;

	private Tween
        _headWaveTween,
    	_showTween,
    	_closeTween;

    public void Show(string message, float time = 0)
    {
        Message.text = message;

        ShowWindow();

        if (time > 0)
        {
            // When time is 0 or less, the window stays open until Hide is called.
            _closeTween = DOVirtual.DelayedCall(time, Hide);
        }
	}

    public void Show(string message, float timer, Action onTimerEnd)
    {
        // Written as minutes:seconds; for example, a timer of 125 gives "2:05".
        Message.text = message + "\n" + ((int)(timer / 60)).ToString("##0") + ":" + ((int)(timer % 60)).ToString("#00");

        ShowWindow();

        // Counts x down from timer to 0 at a steady rate over timer seconds and rewrites the text
        // on every update.
        _closeTween =                       
            DOTween.To(() => { return timer; }, (x) => { Message.text = message + "\n" + ((int)(x / 60)).ToString("##0") + ":" + ((int)(x % 60)).ToString("#00");}, 0, timer)
            .SetEase(Ease.Linear).OnComplete(() => 
                {
                    if(onTimerEnd != null)
                    {
                        onTimerEnd();
                    }
                    Hide();
                });
    }

    private void ShowWindow()
    {
        if (_headWaveTween != null) _headWaveTween.Kill();
        if (_showTween != null) _showTween.Kill();
        if (_closeTween != null) _closeTween.Kill();

        // The window starts invisible and fades in over 0.2 s.
        Window.alpha = 0;
        WarningHead.alpha = 1;

        gameObject.SetActive(true);

        _showTween = Window.DOFade(1, 0.2f);

        // Pulses forever between alpha 1 and 0.5, taking 2 s each way; Hide does not stop it.
        _headWaveTween =
            WarningHead.DOFade(0.5f, 2f).SetLoops(-1, LoopType.Yoyo);
    }

    public void Hide()
    {
        if (_showTween != null) _showTween.Kill();
        if (_closeTween != null) _closeTween.Kill();

        // Ignores Time.timeScale and turns the object off once the fade-out ends.
        _showTween = Window.DOFade(0, 0.2f).SetUpdate(true).OnComplete(() => { gameObject.SetActive(false); });
	}
}
