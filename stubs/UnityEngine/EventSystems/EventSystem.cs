// Stand-in for UnityEngine.EventSystems' EventSystem, its event data and its handler interfaces
// (the Unity engine is not rebuilt here). EventSystem.current is the first enabled EventSystem (a
// host adds one, as a scene does). It keeps the selected object and, standing in for the standalone
// input module, sends it Move (arrow keys), Submit (Return) and Cancel (Escape) from the Input
// stand-in each frame; SendMove/SendSubmit/SendCancel send them directly. There is no raycasting:
// IsPointerOverGameObject answers the settable pointerOverGameObject, and pointer events are sent
// with ExecuteEvents.Execute.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public enum MoveDirection
    {
        Left = 0,
        Up = 1,
        Right = 2,
        Down = 3,
        None = 4
    }

    public class BaseEventData
    {
        readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            m_EventSystem = eventSystem;
        }

        public bool used { get; private set; }

        public void Use() { used = true; }

        public void Reset() { used = false; }
    }

    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 moveVector { get; set; }
        public MoveDirection moveDir { get; set; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public int pointerId { get; set; } = -1;
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public InputButton button { get; set; }
        public int clickCount { get; set; }
        public bool dragging { get; set; }
        public bool useDragThreshold { get; set; } = true;
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();

        GameObject m_CurrentSelected;

        public static EventSystem current
        {
            get { return s_EventSystems.Count > 0 ? s_EventSystems[0] : null; }
            set
            {
                // Any value is moved or inserted to the front here, null included, unlike Unity,
                // which logs an error and leaves the list alone when given an EventSystem it does
                // not know.
                s_EventSystems.Remove(value);
                s_EventSystems.Insert(0, value);
            }
        }

        public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }
        public GameObject firstSelectedGameObject { get; set; }
        public bool sendNavigationEvents { get; set; } = true;
        public bool alreadySelecting { get; private set; }

        /// <summary>Stand-in: what IsPointerOverGameObject answers (there is no raycasting here).</summary>
        public bool pointerOverGameObject { get; set; }

        public bool IsPointerOverGameObject() { return pointerOverGameObject; }
        /// <summary>
        /// The pointerId is ignored in this stub, so every pointer gets the same answer, unlike
        /// Unity, which asks the current input module about that pointer.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId) { return pointerOverGameObject; }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (alreadySelecting)
            {
                Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
                return;
            }
            alreadySelecting = true;
            if (selected != m_CurrentSelected)
            {
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            alreadySelecting = false;
        }

        protected override void OnEnable()
        {
            s_EventSystems.Add(this);
        }

        protected override void OnDisable()
        {
            s_EventSystems.Remove(this);
        }

        protected override void Start()
        {
            if (m_CurrentSelected == null && firstSelectedGameObject != null)
            {
                SetSelectedGameObject(firstSelectedGameObject);
            }
        }

        protected virtual void Update()
        {
            if (current != this || !sendNavigationEvents)
            {
                return;
            }
            Vector2 move = Vector2.zero;
            // Each arrow counts only on the frame its key goes down and does not repeat while
            // held, unlike Unity's StandaloneInputModule, which reads the Horizontal and Vertical
            // axes and repeats moves.
            if (Input.GetKeyDown(KeyCode.RightArrow)) { move.x += 1f; }
            if (Input.GetKeyDown(KeyCode.LeftArrow)) { move.x -= 1f; }
            if (Input.GetKeyDown(KeyCode.UpArrow)) { move.y += 1f; }
            if (Input.GetKeyDown(KeyCode.DownArrow)) { move.y -= 1f; }
            if (move != Vector2.zero) { SendMove(move); }
            if (Input.GetKeyDown(KeyCode.Return)) { SendSubmit(); }
            if (Input.GetKeyDown(KeyCode.Escape)) { SendCancel(); }
        }

        /// <summary>Stand-in for the input module: sends a move to the selected object.</summary>
        public bool SendMove(Vector2 moveVector)
        {
            AxisEventData data = new AxisEventData(this) { moveVector = moveVector };
            if (Mathf.Abs(moveVector.x) > Mathf.Abs(moveVector.y)) { data.moveDir = moveVector.x > 0f ? MoveDirection.Right : MoveDirection.Left; }
            else if (moveVector.y != 0f) { data.moveDir = moveVector.y > 0f ? MoveDirection.Up : MoveDirection.Down; }
            else { data.moveDir = MoveDirection.None; }
            return ExecuteEvents.Execute(m_CurrentSelected, data, ExecuteEvents.moveHandler);
        }

        public bool SendSubmit()
        {
            return ExecuteEvents.Execute(m_CurrentSelected, new BaseEventData(this), ExecuteEvents.submitHandler);
        }

        public bool SendCancel()
        {
            return ExecuteEvents.Execute(m_CurrentSelected, new BaseEventData(this), ExecuteEvents.cancelHandler);
        }
    }
}
