// Stand-in for Unity's UI controls (Selectable, Button, Toggle, Slider, InputField): real values, clamping and events.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public virtual bool IsInteractable()
        {
            if (!interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var g = t.GetComponent<CanvasGroup>();
                if (g != null && !g.interactable) return false;
                if (g != null && g.ignoreParentGroups) break;
            }
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        /// <summary>
        /// Any pointer button clicks here; Unity's Button and Toggle respond only to the left
        /// button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (isActiveAndEnabled && IsInteractable()) onClick.Invoke(); }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool m_IsOn;
        public bool isOn { get { return m_IsOn; } set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); } }
        public virtual void OnPointerClick(PointerEventData eventData) { if (isActiveAndEnabled && IsInteractable()) isOn = !isOn; }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        float m_Min, m_Max = 1, m_Value;
        public float minValue { get { return m_Min; } set { m_Min = value; Set(m_Value); } }
        public float maxValue { get { return m_Max; } set { m_Max = value; Set(m_Value); } }
        public virtual float value { get { return m_Value; } set { Set(value); } }
        void Set(float input)
        {
            float v = Mathf.Clamp(input, Math.Min(m_Min, m_Max), Math.Max(m_Min, m_Max));
            if (m_Value == v) return;
            m_Value = v;
            onValueChanged.Invoke(v);
        }
    }

    public class InputField : Selectable, IPointerClickHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public Text textComponent;
        public Graphic placeholder;
        public ContentType contentType;
        public int characterLimit;
        string m_Text = "";
        public bool isFocused { get; private set; }
        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                // Only the length limit is applied here; Unity's InputField also drops characters
                // that its content type does not allow.
                if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
                if (m_Text == value) return;
                m_Text = value;
                if (textComponent != null) textComponent.text = contentType == ContentType.Password || contentType == ContentType.Pin ? new string('*', value.Length) : value;
                if (placeholder != null) placeholder.enabled = value.Length == 0;
                onValueChanged.Invoke(value);
            }
        }
        /// <summary>
        /// Focus is set at once here; Unity's InputField takes focus on its next update.
        /// </summary>
        public void ActivateInputField() { isFocused = true; }
        // Ending the edit (focus lost or Enter) raises onEndEdit with the current text.
        public void DeactivateInputField() { if (!isFocused) return; isFocused = false; onEndEdit.Invoke(m_Text); }
        public virtual void OnPointerClick(PointerEventData eventData) { if (isActiveAndEnabled && IsInteractable()) ActivateInputField(); }
    }
}
