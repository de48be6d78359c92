/*
 * Turns a larger touch area into a floating joystick. A press moves the PersMove joystick under
 * the finger, reinitialises it so it fades in and recentres, then starts its input. Drags are
 * passed through, and a release or drag end also fades the joystick out.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.EventSystems;


public class PersMoveField : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IEndDragHandler, IBeginDragHandler
{
    public Image MyImage;
	public PersMove PersMove;

    private RectTransform _moveTransform;
    void Start()
    {
        _moveTransform = PersMove.GetComponent<RectTransform>();
    }

	public void OnPointerDown(PointerEventData eventData) {
		// The joystick must be moved before Init so the knob recentres at the touch point.
		_moveTransform.position = eventData.position;
		PersMove.Init();
		PersMove.OnPointerDown(eventData);
    }

    void OnStateChanged(bool state)
    {
        MyImage.raycastTarget = !state;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        PersMove.OnBeginDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        PersMove.OnDrag(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        PersMove.OnEndDrag(eventData);
        PersMove.Hide();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        PersMove.OnPointerUp(eventData);
        PersMove.Hide();
    }

}
