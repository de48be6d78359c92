/*
 * Makes each carousel card pass its pointer and drag events to the owning RotateScroll, so a drag
 * that starts on a card still scrolls the carousel; a tap makes the card the target.
 * RotateScroll's Init must call Init before any events arrive.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class RotateScrollElement : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IEndDragHandler, IBeginDragHandler, IPointerClickHandler
{
    protected RotateScroll _scroll;

    public float ClickSensetive = 5;

    Vector3 _pointerDownPosition;
    public virtual void Init(RotateScroll scroll)
    {
        _scroll = scroll;
    }
    public virtual void SetTargetSelf()
    {
        _scroll.SetTargetCard(transform);
    }

    public void OnDrag(PointerEventData eventData)
    {
        _scroll.OnDrag(eventData);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // A tap counts only if the pointer moved less than ClickSensetive screen pixels since it
        // went down, so a drag that ends on a card does not select it.
        if (Vector3.Distance(_pointerDownPosition, eventData.position) < ClickSensetive)
            SetTargetSelf();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        _pointerDownPosition = eventData.position;
        _scroll.OnPointerDown(eventData);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        _scroll.OnPointerUp(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        _scroll.OnEndDrag(eventData);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        _scroll.OnBeginDrag(eventData);
    }
}
