// Stand-in for TextMesh Pro's TMPro (TMP_Text, TMP_InputField, TMP_Dropdown); the plug-in is not available here.
// Texts keep their string; the input field and dropdown keep their value and raise their events as TMP does.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        [SerializeField] private string m_text = "";

        public string text { get { return m_text; } set { m_text = value; } }

        public void ForceMeshUpdate() { }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Selectable, ISelectHandler, IDeselectHandler
    {
        public enum ContentType { Standard, Password }

        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }

        public TMP_Text textComponent;
        public ContentType contentType;
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        public SubmitEvent onSubmit = new SubmitEvent();
        public SelectionEvent onSelect = new SelectionEvent();
        public SelectionEvent onDeselect = new SelectionEvent();
        [SerializeField] private string m_Text = "";

        public int caretPosition { get; set; }

        // Setting a different text raises onValueChanged, as TMP's setter does.
        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (value == m_Text) return;
                m_Text = value;
                caretPosition = Math.Min(caretPosition, m_Text.Length);
                ForceLabelUpdate();
                onValueChanged.Invoke(m_Text);
            }
        }

        /// <summary>
        /// This is true as soon as the field is the selected object; in TMP, isFocused turns true
        /// only once the field activates its input, on an update after selection.
        /// </summary>
        public bool isFocused
        {
            get { return EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject; }
        }

        public void ForceLabelUpdate()
        {
            if (textComponent != null)
                textComponent.text = contentType == ContentType.Password ? new string('*', m_Text.Length) : m_Text;
        }

        public void MoveTextStart(bool shift) { caretPosition = 0; }

        public void MoveToEndOfLine(bool shift, bool ctrl)
        {
            int end = m_Text.IndexOf('\n', caretPosition);
            caretPosition = end < 0 ? m_Text.Length : end;
        }

        public void OnSelect(BaseEventData eventData) { onSelect.Invoke(m_Text); }

        public void OnDeselect(BaseEventData eventData)
        {
            onEndEdit.Invoke(m_Text);
            onDeselect.Invoke(m_Text);
        }

        // Return in the focused field submits it.
        private void Update()
        {
            if (isFocused && Input.GetKeyDown(KeyCode.Return)) onSubmit.Invoke(m_Text);
        }
    }

    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;

            public OptionData(string text) { this.text = text; }
        }

        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        [SerializeField] private int m_Value;

        // Setting another option raises onValueChanged; out-of-range values are clamped.
        public int value { get { return m_Value; } set { Set(value, true); } }

        public void SetValueWithoutNotify(int input) { Set(input, false); }

        private void Set(int input, bool sendCallback)
        {
            if (input == m_Value || options.Count == 0) return;
            m_Value = Mathf.Clamp(input, 0, options.Count - 1);
            if (sendCallback) onValueChanged.Invoke(m_Value);
        }
    }
}
