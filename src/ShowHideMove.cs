/*
 * Slides a UI element between a shown and a hidden local position with DOTween, and turns its
 * GameObject on and off around the move. Init must run before Show or Hide unless
 * SetShowHidePosition has set both positions; each new move kills the one still running.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class ShowHideMove : MonoBehaviour
{
    protected Tween _showTween;
    protected Vector3 _showPosition;
    protected Vector3 _hidePosition;

    protected bool _active;
    public bool isActive { get { return _active; } }
    protected bool _initialized = false;

    /// <summary>
    /// Passed to DOLocalMove as the tween duration in seconds, so a larger value means a slower
    /// move.
    /// </summary>
    protected float _showSpeed = 1;

    public Action OnShow;
    public Action OnHide;

    /// <summary>
    /// Takes the current local position as the shown one, and puts the hidden one 1.2 screen
    /// heights above it, in canvas units. For example, with pixelHeight 1080 and a canvas scale of
    /// 0.5, the offset is 1080 * 1.2 * 2 = 2592.
    /// </summary>
    public virtual void Init()
    {
        // Guards the cached positions, so later calls don't take an already moved position as the
        // shown one.
        if (_initialized)
            return;

        _showPosition = transform.localPosition;
        _hidePosition = _showPosition;
        float scale = 1;
        var scaler = GetComponentInParent<UnityEngine.UI.CanvasScaler>();
        if (scaler != null)
            scale = 1 / scaler.transform.localScale.x;
        _hidePosition.y += Camera.main.pixelHeight * 1.2f * scale;
        _initialized = true;
    }

    public virtual void SetShowHidePosition(Vector3 showPosition, Vector3 hidePosition)
    {
        _showPosition = showPosition;
        _hidePosition = hidePosition;
    }

    public virtual void SetShowSpeed(float speed)
    {
        _showSpeed = speed;
    }

    public virtual void Show()
    {
        gameObject.SetActive(true);
        _active = true;

        if (_showTween != null)
            _showTween.Kill();
        // SetUpdate(true) makes the tween ignore Time.timeScale, so it still moves while the game
        // is paused.
        _showTween = transform.DOLocalMove(_showPosition, _showSpeed).SetUpdate(true).OnComplete(() =>
        {
            if (OnShow != null)
                OnShow();
        });
    }

    public virtual void Hide()
    {
        _active = false;
        if (_showTween != null)
            _showTween.Kill();
        // The object is turned off and OnHide is fired only when the move ends; killing this tween
        // skips both.
        _showTween = transform.DOLocalMove(_hidePosition, _showSpeed).SetUpdate(true).OnComplete(() =>
        {
            gameObject.SetActive(false);
            if (OnHide != null)
                OnHide();
        });
    }

    public virtual void InstantShow()
    {
        gameObject.SetActive(true);
        _active = true;

        if (_showTween != null)
            _showTween.Kill();

        transform.localPosition = _showPosition;
    }

    /// <summary>
    /// Kills any running move first, so no tween can bring the object back after it has been
    /// hidden.
    /// </summary>
    public virtual void InstantHide()
    {
        _active = false;
        if (_showTween != null)
            _showTween.Kill();

        transform.localPosition = _hidePosition;
        gameObject.SetActive(false);
    }
}
