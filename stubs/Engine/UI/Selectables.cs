// Stand-in for Unity's UnityEngine.UI selectables (Selectable, Button, Slider, ScrollRect); the engine
// is not available here. Navigation follows the order in which live selectables were created.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        private static int createdCount;
        private static List<Selectable> enabledSelectables = new List<Selectable>();

        // Live, enabled selectables in creation order (templates never get Awake/OnEnable).
        public static List<Selectable> allSelectables { get { return enabledSelectables; } }

        public bool interactable = true;
        private int creationIndex;

        private void Awake()
        {
            creationIndex = createdCount++;
        }

        private void OnEnable()
        {
            int i = enabledSelectables.FindIndex(s => s.creationIndex > creationIndex);
            enabledSelectables.Insert(i < 0 ? enabledSelectables.Count : i, this);
        }

        private void OnDisable()
        {
            enabledSelectables.Remove(this);
        }

        /// <summary>
        /// An inactive or disabled selectable counts as not interactable here; Unity's
        /// IsInteractable looks only at the interactable flag and the canvas groups.
        /// </summary>
        public bool IsInteractable()
        {
            return interactable && isActiveAndEnabled;
        }

        /// <summary>
        /// Down and right both give the next interactable selectable in the list, and up and left
        /// the previous one, where Unity picks by position on screen and by the navigation
        /// settings.
        /// </summary>
        public Selectable FindSelectableOnDown() { return FindInOrder(1); }
        public Selectable FindSelectableOnRight() { return FindInOrder(1); }
        public Selectable FindSelectableOnUp() { return FindInOrder(-1); }
        public Selectable FindSelectableOnLeft() { return FindInOrder(-1); }

        private Selectable FindInOrder(int step)
        {
            for (int i = enabledSelectables.IndexOf(this) + step; i >= 0 && i < enabledSelectables.Count; i += step)
                if (enabledSelectables[i].IsInteractable()) return enabledSelectables[i];
            return null;
        }

        public void Select()
        {
            if (EventSystem.current == null || EventSystem.current.alreadySelecting) return;
            EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsInteractable()) onClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        public float minValue = 0f;
        public float maxValue = 1f;
        public bool wholeNumbers;
        public SliderEvent onValueChanged = new SliderEvent();
        [SerializeField] private float m_Value;

        public float value { get { return m_Value; } set { Set(value, true); } }

        public void SetValueWithoutNotify(float input) { Set(input, false); }

        private void Set(float input, bool sendCallback)
        {
            float newValue = Mathf.Clamp(input, minValue, maxValue);
            if (wholeNumbers) newValue = Mathf.Round(newValue);
            if (newValue == m_Value) return;
            m_Value = newValue;
            if (sendCallback) onValueChanged.Invoke(newValue);
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public float verticalNormalizedPosition;

        public void CalculateLayoutInputVertical() { }
    }
}
