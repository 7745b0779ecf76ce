// Stand-in for uGUI's ScrollRect, Mask and LayoutGroup (the Unity engine is not rebuilt here):
// no drawing, clipping, scrolling physics or automatic layout; they keep their values. A ScrollRect
// keeps its normalized position in step with its scrollbars and reports changes in onValueChanged.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public enum MovementType
        {
            Unrestricted = 0,
            Elastic = 1,
            Clamped = 2
        }

        public enum ScrollbarVisibility
        {
            Permanent = 0,
            AutoHide = 1,
            AutoHideAndExpandViewport = 2
        }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] Vector2 m_NormalizedPosition = new Vector2(0f, 1f);
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        Scrollbar m_HorizontalScrollbar;
        Scrollbar m_VerticalScrollbar;

        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public ScrollbarVisibility horizontalScrollbarVisibility { get; set; }
        public ScrollbarVisibility verticalScrollbarVisibility { get; set; }
        public Vector2 velocity { get; set; }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public Scrollbar horizontalScrollbar
        {
            get { return m_HorizontalScrollbar; }
            set { Link(ref m_HorizontalScrollbar, value, SetHorizontalNormalizedPosition, m_NormalizedPosition.x); }
        }

        public Scrollbar verticalScrollbar
        {
            get { return m_VerticalScrollbar; }
            set { Link(ref m_VerticalScrollbar, value, SetVerticalNormalizedPosition, m_NormalizedPosition.y); }
        }

        public float verticalNormalizedPosition
        {
            // A stored value, default (0, 1). Unity works the position out from the content and
            // viewport bounds and moves the content when it is set; here the content never moves.
            get { return m_NormalizedPosition.y; }
            set { SetNormalizedPosition(value, 1); }
        }

        public void StopMovement() { velocity = Vector2.zero; }

        void SetHorizontalNormalizedPosition(float value) { SetNormalizedPosition(value, 0); }
        void SetVerticalNormalizedPosition(float value) { SetNormalizedPosition(value, 1); }

        void SetNormalizedPosition(float value, int axis)
        {
            if (m_NormalizedPosition[axis] == value) { return; }
            m_NormalizedPosition[axis] = value;
            Scrollbar bar = axis == 0 ? m_HorizontalScrollbar : m_VerticalScrollbar;
            if (bar != null) { bar.SetValueWithoutNotify(value); }
            m_OnValueChanged.Invoke(m_NormalizedPosition);
        }

        static void Link(ref Scrollbar field, Scrollbar value, UnityAction<float> listener, float position)
        {
            if (field != null) { field.onValueChanged.RemoveListener(listener); }
            field = value;
            if (field != null)
            {
                field.SetValueWithoutNotify(position);
                field.onValueChanged.AddListener(listener);
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Mask : UIBehaviour
    {
        [SerializeField] bool m_ShowMaskGraphic = true;

        public bool showMaskGraphic { get { return m_ShowMaskGraphic; } set { m_ShowMaskGraphic = value; } }
        public Graphic graphic { get { return GetComponent<Graphic>(); } }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] RectOffset m_Padding = new RectOffset();

        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
        public TextAnchor childAlignment { get; set; }
    }
}
