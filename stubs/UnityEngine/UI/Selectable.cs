// Stand-in for uGUI's selectable widgets: Selectable, Button, Toggle, ToggleGroup, Slider,
// Scrollbar and InputField (the Unity engine is not rebuilt here). Nothing is drawn and there is no
// navigation graph or transition; they keep their values. Button.onClick runs on a click or a
// submit (ExecuteEvents or onClick.Invoke()), Toggle.onValueChanged on each isOn change (its
// ToggleGroup keeps one toggle on), Slider/Scrollbar.onValueChanged on each value change, and
// InputField.onValueChanged/onEndEdit when its text is set and when editing ends
// (ActivateInputField, set text, DeactivateInputField).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }
        public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }

        /// <summary>False when this or a parent CanvasGroup blocks interaction.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) { return false; }
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled)
                {
                    if (!group.interactable) { return false; }
                    if (group.ignoreParentGroups) { break; }
                }
            }
            return true;
        }

        public virtual void Select()
        {
            if (EventSystem.current == null || EventSystem.current.alreadySelecting) { return; }
            EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        void Press()
        {
            if (!IsActive() || !IsInteractable()) { return; }
            m_OnClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) { return; }
            Press();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            Press();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        [SerializeField] Graphic m_Graphic;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public Graphic graphic { get { return m_Graphic; } set { m_Graphic = value; ShowCheck(); } }

        public bool isOn { get { return m_IsOn; } set { Set(value, true); } }

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null) { m_Group.UnregisterToggle(this); }
                m_Group = value;
                if (m_Group != null && IsActive())
                {
                    m_Group.RegisterToggle(this);
                    if (m_IsOn) { m_Group.NotifyToggleOn(this); }
                }
            }
        }

        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

        internal void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) { return; }
            m_IsOn = value;
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this, sendCallback);
                }
            }
            ShowCheck();
            if (sendCallback) { onValueChanged.Invoke(m_IsOn); }
        }

        void ShowCheck()
        {
            // Always instant here. Unity uses a short fade unless the toggle's transition is None,
            // and it fades the renderer's alpha rather than the graphic's color.
            if (m_Graphic != null) { m_Graphic.CrossFadeAlpha(m_IsOn ? 1f : 0f, 0f, true); }
        }

        protected override void OnEnable()
        {
            if (m_Group != null) { m_Group.RegisterToggle(this); }
            ShowCheck();
        }

        protected override void OnDisable()
        {
            if (m_Group != null) { m_Group.UnregisterToggle(this); }
        }

        void InternalToggle()
        {
            if (!IsActive() || !IsInteractable()) { return; }
            isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) { return; }
            InternalToggle();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            InternalToggle();
        }
    }

    [DisallowMultipleComponent]
    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] bool m_AllowSwitchOff;

        readonly List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

        /// <summary>
        /// Unlike Unity, which throws an ArgumentException when the toggle is not registered with
        /// this group, there is no check here. The other registered toggles are switched off either
        /// way.
        /// </summary>
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (Toggle other in m_Toggles.ToArray())
            {
                if (other != toggle) { other.Set(false, sendCallback); }
            }
        }

        public void RegisterToggle(Toggle toggle)
        {
            if (!m_Toggles.Contains(toggle)) { m_Toggles.Add(toggle); }
        }

        public void UnregisterToggle(Toggle toggle) { m_Toggles.Remove(toggle); }

        public bool AnyTogglesOn() { return m_Toggles.Any(t => t.isOn); }

        public IEnumerable<Toggle> ActiveToggles() { return m_Toggles.Where(t => t.isOn); }
    }

    public class Slider : Selectable
    {
        public enum Direction
        {
            LeftToRight = 0,
            RightToLeft = 1,
            BottomToTop = 2,
            TopToBottom = 3
        }

        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] bool m_WholeNumbers;
        [SerializeField] float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

        public RectTransform fillRect { get; set; }
        public RectTransform handleRect { get; set; }
        public Direction direction { get; set; }
        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value, true); } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value, true); } }
        public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value, true); } }

        public virtual float value
        {
            get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; }
            set { Set(value, true); }
        }

        public virtual void SetValueWithoutNotify(float input) { Set(input, false); }

        /// <summary>
        /// Only the value changes and the event fires. Unlike Unity, fillRect and handleRect are
        /// never moved or resized to show the value.
        /// </summary>
        void Set(float input, bool sendCallback)
        {
            float newValue = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_WholeNumbers) { newValue = Mathf.Round(newValue); }
            if (m_Value == newValue) { return; }
            m_Value = newValue;
            if (sendCallback) { m_OnValueChanged.Invoke(newValue); }
        }
    }

    public class Scrollbar : Selectable
    {
        public enum Direction
        {
            LeftToRight = 0,
            RightToLeft = 1,
            BottomToTop = 2,
            TopToBottom = 3
        }

        [Serializable]
        public class ScrollEvent : UnityEvent<float> { }

        [SerializeField] float m_Value;
        [SerializeField] float m_Size = 0.2f;
        [SerializeField] ScrollEvent m_OnValueChanged = new ScrollEvent();

        public RectTransform handleRect { get; set; }
        public Direction direction { get; set; }
        public int numberOfSteps { get; set; }
        public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }
        public ScrollEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        /// <summary>
        /// numberOfSteps is kept but not applied. Unity rounds the value it returns to the nearest
        /// step when numberOfSteps is above 1. Here the raw clamped value is returned, so with 3
        /// steps a value of 0.4 stays 0.4 rather than 0.5.
        /// </summary>
        public float value
        {
            get { return m_Value; }
            set { Set(value, true); }
        }

        public virtual void SetValueWithoutNotify(float input) { Set(input, false); }

        void Set(float input, bool sendCallback)
        {
            float newValue = Mathf.Clamp01(input);
            if (m_Value == newValue) { return; }
            m_Value = newValue;
            if (sendCallback) { m_OnValueChanged.Invoke(newValue); }
        }
    }

    /// <summary>
    /// What InputField and TMPro's TMP_InputField share: the text kept (cut to the character
    /// limit), its change and end-of-edit events, and the focus.
    /// </summary>
    public abstract class TextInputField<TChangeEvent, TSubmitEvent> : Selectable, ISubmitHandler
        where TChangeEvent : UnityEvent<string>, new()
        where TSubmitEvent : UnityEvent<string>, new()
    {
        [SerializeField] string m_Text = string.Empty;
        [SerializeField] int m_CharacterLimit;
        [SerializeField] TChangeEvent m_OnValueChanged = new TChangeEvent();
        [SerializeField] TSubmitEvent m_OnEndEdit = new TSubmitEvent();

        public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = Math.Max(0, value); } }
        public TChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public TSubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public bool isFocused { get; private set; }

        public string text
        {
            get { return m_Text; }
            set
            {
                string newText = value ?? string.Empty;
                if (m_CharacterLimit > 0 && newText.Length > m_CharacterLimit) { newText = newText.Substring(0, m_CharacterLimit); }
                if (m_Text == newText) { return; }
                m_Text = newText;
                UpdateLabel();
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        /// <summary>
        /// Focus is set at once here. Unity only focuses the field on its next update, so isFocused
        /// is true straight after this call, which is not so in Unity.
        /// </summary>
        public void ActivateInputField() { isFocused = true; }

        public void DeactivateInputField()
        {
            if (!isFocused) { return; }
            isFocused = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (isFocused) { DeactivateInputField(); }
            else { ActivateInputField(); }
        }

        /// <summary>Shows the text in the label.</summary>
        protected abstract void UpdateLabel();
    }

    public class InputField : TextInputField<InputField.OnChangeEvent, InputField.SubmitEvent>
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] Text m_TextComponent;
        [SerializeField] Graphic m_Placeholder;

        public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; UpdateLabel(); } }
        public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; UpdateLabel(); } }

        protected override void UpdateLabel()
        {
            if (m_TextComponent != null) { m_TextComponent.text = text; }
            if (m_Placeholder != null) { m_Placeholder.enabled = string.IsNullOrEmpty(text); }
        }
    }
}
