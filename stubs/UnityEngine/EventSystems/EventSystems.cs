// Stand-in for Unity's UnityEngine.EventSystems: the event system components, pointer data and handler interfaces.
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// This EventSystem is empty. Unlike Unity's, it raycasts nothing and sends no pointer events
    /// to the handler interfaces below.
    /// </summary>
    public class EventSystem : MonoBehaviour { }

    public class StandaloneInputModule : MonoBehaviour { }

    public class PointerEventData
    {
        public Vector2 position, delta;
        public PointerEventData(EventSystem eventSystem) { }
    }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
}
