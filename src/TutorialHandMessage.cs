/*
 * A tutorial hand that drags a card from one point to another, over and over until Hide: it
 * fades in while moving, fades out at the end, waits and starts again (unscaled time). Hide fades
 * it out, deactivates it and runs OnHide.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class TutorialHandMessage : MonoBehaviour
{
    public Action OnHide;

    public bool Active { get; private set; }

    private CanvasGroup _canvasGroup;
    private Sequence _showSequence;

    public void Init()
    {
        _canvasGroup = GetComponent<CanvasGroup>();
        if (_canvasGroup == null)
        {
            _canvasGroup = gameObject.AddComponent<CanvasGroup>();
        }
        if (_showSequence != null)
        {
            _showSequence.Kill();
        }
        _canvasGroup.alpha = 0f;
        Active = false;
        gameObject.SetActive(false);
    }

    public void Show(Vector3 from, Vector3 to)
    {
        gameObject.SetActive(true);
        if (_showSequence != null)
        {
            _showSequence.Kill();
        }
        transform.position = from;
        _canvasGroup.alpha = 0f;
        _showSequence = DOTween.Sequence();
        _showSequence.Append(DOTween.To(() => 0f, x => transform.position = Vector3.Lerp(from, to, x), 1f, 1f));
        _showSequence.Join(_canvasGroup.DOFade(1f, 0.3f));
        _showSequence.Append(_canvasGroup.DOFade(0f, 0.3f));
        _showSequence.AppendInterval(0.5f);
        _showSequence.SetLoops(-1).SetUpdate(true);
        _showSequence.Play();
        Active = true;
    }

    public void Hide()
    {
        if (!Active)
        {
            return;
        }
        Active = false;
        if (_showSequence != null)
        {
            _showSequence.Kill();
        }
        _showSequence = DOTween.Sequence();
        _showSequence.Append(_canvasGroup.DOFade(0f, 0.3f));
        _showSequence.OnComplete(() =>
        {
            gameObject.SetActive(false);
            if (OnHide != null)
            {
                OnHide();
            }
        });
        _showSequence.SetUpdate(true);
        _showSequence.Play();
    }
}
