// Stand-in for Unity's UnityEngine.UI.InputField: text, focus, character limit, content type and its events.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public enum ContentType
        {
            Standard = 0,
            Name = 5,
            Password = 7
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [NonSerialized] protected TouchScreenKeyboard m_Keyboard;

        [SerializeField] protected Text m_TextComponent;
        [SerializeField] private ContentType m_ContentType = ContentType.Standard;
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] protected string m_Text = string.Empty;

        [NonSerialized] private bool m_AllowInput;
        [NonSerialized] private bool m_WasCanceled;
        [NonSerialized] private string m_OriginalText = string.Empty;

        public Text textComponent
        {
            get { return m_TextComponent; }
            set { m_TextComponent = value; UpdateLabel(); }
        }

        public ContentType contentType
        {
            get { return m_ContentType; }
            set { m_ContentType = value; UpdateLabel(); }
        }

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
            set { m_OnEndEdit = value; }
        }

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public bool isFocused
        {
            get { return m_AllowInput; }
        }

        public string text
        {
            get { return m_Text; }
            set { SetText(value); }
        }

        private void SetText(string value)
        {
            if (value == null)
                value = string.Empty;
            value = value.Replace("\0", string.Empty).Replace("\n", string.Empty).Replace("\t", string.Empty);
            if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit)
                value = value.Substring(0, m_CharacterLimit);
            if (m_Text == value)
                return;
            m_Text = value;
            UpdateLabel();
            m_OnValueChanged.Invoke(m_Text);
        }

        // What the field shows: the text, or stars for a password.
        internal string shownText
        {
            get { return m_ContentType == ContentType.Password ? new string('*', m_Text.Length) : m_Text; }
        }

        private void UpdateLabel()
        {
            if (m_TextComponent != null)
                m_TextComponent.text = shownText;
        }

        public void ActivateInputField()
        {
            if (m_AllowInput || !IsActive() || !IsInteractable())
                return;
            m_AllowInput = true;
            m_WasCanceled = false;
            m_OriginalText = m_Text;
        }

        public void DeactivateInputField()
        {
            if (!m_AllowInput)
                return;
            m_AllowInput = false;
            if (m_WasCanceled)
                text = m_OriginalText;
            m_Keyboard = null;
            m_OnEndEdit.Invoke(m_Text);
        }

        // Escape while editing: the text goes back to what it was, then the edit ends.
        internal void CancelInput()
        {
            m_WasCanceled = true;
            DeactivateInputField();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateLabel();
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            ActivateInputField();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
                return;
            if (!isFocused)
                ActivateInputField();
        }
    }
}
