// Stand-in for Unity's UnityEngine.EventSystems (EventSystem, pointer events and handler interfaces);
// the engine is not available here. The host sends the pointer events itself to the object it names.
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }
        public bool alreadySelecting { get; private set; }

        private void OnEnable()
        {
            current = this;
        }

        private void OnDisable()
        {
            if (current == this) current = null;
        }

        /// <summary>
        /// Selecting the object that is already selected sends it OnDeselect and then OnSelect
        /// here, while Unity's EventSystem returns without sending either.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            if (alreadySelecting) return;
            alreadySelecting = true;
            GameObject previous = currentSelectedGameObject;
            currentSelectedGameObject = selected;
            if (previous != null)
                foreach (var handler in previous.GetComponents<IDeselectHandler>()) handler.OnDeselect(new BaseEventData(this));
            if (selected != null)
                foreach (var handler in selected.GetComponents<ISelectHandler>()) handler.OnSelect(new BaseEventData(this));
            alreadySelecting = false;
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class PointerEventData : BaseEventData
    {
        public RaycastResult pointerCurrentRaycast;
        public Vector2 position;

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
    public interface ISelectHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler { void OnDeselect(BaseEventData eventData); }
}
