/*
 * Turns a UI button into a fire control. Each physics step it polls a reload value through a
 * delegate and shows it as the shadow fill. It fires on press, or while held, once that value
 * reaches zero. A press that moves beyond ten pixels forwards drag deltas to an optional callback.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ShotButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IEndDragHandler {
    public Image Shadow;
    public Image Icon;
    public bool ShowReload;
    public delegate float GetDelayAction ();
    GetDelayAction _GetDelay;
    System.Action _Shoot;
    System.Action<Vector2> _dragAction;
    float delay = 1f;
    bool _initialized;
    Vector2 _pressPoint;
    bool _canDrag;

    public void Init(GetDelayAction getDelayAction, System.Action shootAction, Sprite actionIcon, System.Action<Vector2> dragAction = null) {
        _GetDelay = getDelayAction;
        _Shoot = shootAction;
        _dragAction = dragAction;
        Icon.gameObject.SetActive(actionIcon != null);
        Icon.sprite = actionIcon;
        Shadow.gameObject.SetActive(ShowReload);
        isPressed = false;
        _pressPoint = Vector2.zero;
        _canDrag = false;
        _initialized = true;
    }

    void FixedUpdate () {
        if (!_initialized) return;
        // While the button is held, the shoot action runs on every physics step for as long as the
        // polled delay stays at or below zero.
        delay = _GetDelay();
        if (Shadow != null && ShowReload)
            Shadow.fillAmount = delay;
        if (delay <= 0f)
            if (isPressed) _Shoot();
    }

    public void OnPointerDown (PointerEventData eventData) {
        isPressed = true;
        // Uses the delay cached by the last FixedUpdate, so a press before that step sees the
        // previously polled value.
        if (delay <= 0f) _Shoot();
        _pressPoint = eventData.position;
        _canDrag = false;
    }
    public void OnPointerUp (PointerEventData eventData) {
        isPressed = false;
        _canDrag = false;
    }

    public void OnDrag(PointerEventData eventData) {
        if (_canDrag) {
            if (_dragAction != null) _dragAction(eventData.delta);
        } else {
            // A sqrMagnitude above 100 means the pointer has moved more than 10 pixels from the
            // press point; smaller drags are ignored.
            if ((_pressPoint - eventData.position).sqrMagnitude > 100f) {
                _canDrag = true;
                if (_dragAction != null) _dragAction(eventData.delta);
            }
        }
    }

    /// <summary>
    /// Clearing isPressed here stops held fire once a drag ends.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData) {
        _canDrag = false;
        isPressed = false;
    }

    public bool isPressed { get; private set; }
}
