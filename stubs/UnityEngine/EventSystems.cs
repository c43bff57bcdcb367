// Stand-in for Unity (UnityEngine.EventSystems): pointer event data and the handler interfaces; tests deliver the events.
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Unity builds PointerEventData from an EventSystem argument; this stub takes none and holds
    /// only position and delta.
    /// </summary>
    public class PointerEventData
    {
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}
