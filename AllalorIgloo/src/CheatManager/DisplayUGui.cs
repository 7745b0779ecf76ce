using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using MethodCheat = Allalor.Igloo.CheatManager.CheatManager.MethodCheat;
using CategoryCheat = Allalor.Igloo.CheatManager.CheatManager.CategoryCheat;

namespace Allalor.Igloo.CheatManager
{
    /// <summary>
    /// The uGUI cheat console, built with UGuiFactory: a movable, resizable window with a top bar
    /// (previous and next page, the page title, refresh, close, the move handle) and one page of
    /// cheat lines per category. A line shows the cheat's title, a field for each parameter (or
    /// for the property's value) and an OK button that runs it. CheatControllerInput drives it with
    /// submit, cancel and move events; the number and text fields are typed on its keyboards.
    /// </summary>
    public class DisplayUGui : MonoBehaviour, IDisplayCheat
    {
        /// <summary>
        /// What the controller input hovers. The top bar comes first, left to right, in values
        /// 0 to 4, which CheatControllerInput steps through.
        /// </summary>
        public enum ESelectionState
        {
            EselectionPrevious,
            EselectionNext,
            EselectionRefresh,
            EselectionClose,
            EselectionWindow,
            EselectionResize,
            EselectionCheat
        }

        private const float TOP_BAR_HEIGHT = 0.08f;
        private const float SIDE_BAR_WIDTH = 0.1f;
        private static readonly Vector2 MIN_WINDOW_SIZE = new Vector2(200.0f, 150.0f);
        private const char SHIFT_KEY = '\u21E7';
        /// <summary>
        /// The 42 keys of the word keyboard in the rows CheatWordKeyboard expects (11, 11, 10, 9
        /// and 1): '\b' is backspace, '\n' enter, ' ' space and SHIFT_KEY shift.
        /// </summary>
        private static readonly string[] WORD_KEYBOARD_ROWS = { "1234567890\b", "qwertyuiop-", "asdfghjkl\n", SHIFT_KEY + "zxcvbnm.", " " };

        public int m_SortOrder = 1000;
        public int m_FontSize = 24;
        public float m_LineHeight = 80.0f;
        public Color m_SelectionColor = new Color(1.0f, 1.0f, 0.0f, 0.35f);
        public Color m_SelectionPressedColor = new Color(1.0f, 0.5f, 0.0f, 0.6f);

        private GameObject m_Root;
        private RectTransform m_Window;
        private Text m_Title;
        private ScrollRect m_ScrollView;
        private Image m_Selection;
        /// <summary>The top bar by ESelectionState, then the resize handle.</summary>
        private readonly RectTransform[] m_Handles = new RectTransform[6];
        private readonly List<MethodCheat> m_Methods = new List<MethodCheat>();
        private List<CategoryCheat> m_Sections = new List<CategoryCheat>();
        private int m_Section;
        private readonly List<CheatLineDisplay> m_Lines = new List<CheatLineDisplay>();

        /// <summary>The title of the page shown: "category (page/pages)".</summary>
        public string SectionTitle { get { return m_Title.text; } }

        /// <summary>The element the selection image covers.</summary>
        public RectTransform SelectionTarget { get; private set; }

        public RectTransform Window { get { return m_Window; } }

        public bool IsShown { get { return m_Root.activeSelf; } }

        private void Awake()
        {
            Build();
            m_Root.SetActive(false);
        }

        private void Start()
        {
            // The controller input on this object waits, disabled, until the console is shown.
            if (!IsShown)
            {
                HideContent();
            }
        }

        #region IDisplayCheat
        /// <summary>
        /// Calls add to what is already there, as DisplayOnGui's.
        /// </summary>
        public void SetContent(List<MethodCheat> aMethods)
        {
            m_Methods.AddRange(aMethods);
            m_Sections = CheatManager.GroupByCategory(m_Methods);
            if (IsShown)
            {
                UpdateSectionPage();
            }
        }

        /// <summary>
        /// Intentionally empty, as DisplayOnGui's: the pages come from the methods passed to
        /// SetContent.
        /// </summary>
        public void SetCategories(List<CategoryCheat> aCategories)
        {
        }

        public void ShowContent()
        {
            m_Root.SetActive(true);
            SetControllerInputEnabled(true);
            UpdateSectionPage();
        }

        public void HideContent()
        {
            m_Root.SetActive(false);
            SetControllerInputEnabled(false);
        }
        #endregion

        private void SetControllerInputEnabled(bool aEnabled)
        {
            var input = GetComponent<CheatControllerInput>();
            if (input != null)
            {
                input.enabled = aEnabled;
            }
        }

        #region Console
        /// <summary>
        /// Puts a keyboard in the lower part of the window, hidden until a line opens it.
        /// </summary>
        public void AttachKeyboardToConsole(RectTransform aKeyboard)
        {
            aKeyboard.SetParent(m_Window, false);
            UGuiFactory.SnapToAnchorBounds(aKeyboard, Vector2.zero, new Vector2(1.0f - SIDE_BAR_WIDTH, 0.45f));
            aKeyboard.gameObject.SetActive(false);
        }

        /// <summary>Shows the previous (-1) or next (1) page, wrapping around.</summary>
        public void OnSectionChangePressed(int aDirection)
        {
            if (m_Sections.Count == 0)
            {
                return;
            }
            m_Section = ((m_Section + aDirection) % m_Sections.Count + m_Sections.Count) % m_Sections.Count;
            UpdateSectionPage();
        }

        /// <summary>
        /// Builds the lines of the page again, reading the properties' values anew.
        /// </summary>
        public void UpdateSectionPage()
        {
            var target = SelectionTarget;
            var wasOnLine = target != null && Array.IndexOf(m_Handles, target) < 0;
            PlaceSelection(m_Window);
            foreach (var line in m_Lines)
            {
                line.gameObject.SetActive(false);
                Destroy(line.gameObject);
            }
            m_Lines.Clear();

            if (m_Sections.Count == 0)
            {
                m_Title.text = "No cheat";
                return;
            }

            m_Section = Mathf.Clamp(m_Section, 0, m_Sections.Count - 1);
            var section = m_Sections[m_Section];
            m_Title.text = section.m_Name + " (" + (m_Section + 1) + "/" + m_Sections.Count + ")";

            var content = m_ScrollView.content;
            for (var i = 0; i < section.m_Cheats.Count; i++)
            {
                var row = UGuiFactory.CreateGuide("Line" + i, content);
                row.anchorMin = new Vector2(0.0f, 1.0f);
                row.anchorMax = new Vector2(1.0f, 1.0f);
                row.pivot = new Vector2(0.5f, 1.0f);
                row.sizeDelta = new Vector2(0.0f, m_LineHeight);
                row.anchoredPosition = new Vector2(0.0f, -i * m_LineHeight);
                var line = row.gameObject.AddComponent<CheatLineDisplay>();
                line.Setup(section.m_Cheats[i], m_FontSize);
                m_Lines.Add(line);
            }
            content.sizeDelta = new Vector2(content.sizeDelta.x, section.m_Cheats.Count * m_LineHeight);
            m_ScrollView.verticalNormalizedPosition = 1.0f;

            if (wasOnLine && m_Lines.Count > 0)
            {
                PlaceSelection(m_Lines[0].FocusedRect);
            }
            else if (target != null && !wasOnLine)
            {
                PlaceSelection(target);
            }
        }

        public CheatLineDisplay GetCheatLineDisplay(int aIndex)
        {
            return m_Lines[aIndex];
        }

        public int GetCheatLineDisplayCount()
        {
            return m_Lines.Count;
        }

        /// <summary>Lights the selection image in its pressed colour, or back in its normal one.</summary>
        public void ToggleSelectionColor(bool aPressed)
        {
            m_Selection.color = aPressed ? m_SelectionPressedColor : m_SelectionColor;
        }

        /// <summary>Called by name, through Invoke, after a press.</summary>
        private void RevertSelectionColor()
        {
            ToggleSelectionColor(false);
        }

        /// <summary>
        /// Puts the selection image on the hovered element: a top-bar button, the resize handle,
        /// or the focused field of the cheat line aLine.
        /// </summary>
        public void RepositionSelectionImage(ESelectionState aState, int aLine)
        {
            if (aState != ESelectionState.EselectionCheat)
            {
                PlaceSelection(m_Handles[(int)aState]);
            }
            else if (aLine >= 0 && aLine < m_Lines.Count)
            {
                PlaceSelection(m_Lines[aLine].FocusedRect);
            }
        }

        private void PlaceSelection(RectTransform aTarget)
        {
            SelectionTarget = aTarget == m_Window ? null : aTarget;
            var selection = m_Selection.rectTransform;
            selection.SetParent(aTarget, false);
            UGuiFactory.SnapToAnchorBounds(selection, Vector2.zero, Vector2.one);
        }

        /// <summary>Scrolls so that the line aLine shows: the first at the top, the last at the bottom.</summary>
        public void RepositionScrollRect(int aLine)
        {
            m_ScrollView.verticalNormalizedPosition = m_Lines.Count > 1 ? 1.0f - (float)aLine / (m_Lines.Count - 1) : 1.0f;
        }

        /// <summary>
        /// aDelta is the previous position minus the new one (see SimpleDraggable), so it is taken
        /// off the window's size: a drag or a push to the right widens the window.
        /// </summary>
        public void OnResizeWindow(Vector2 aDelta)
        {
            var size = m_Window.sizeDelta - aDelta;
            m_Window.sizeDelta = new Vector2(Mathf.Max(MIN_WINDOW_SIZE.x, size.x), Mathf.Max(MIN_WINDOW_SIZE.y, size.y));
        }

        /// <summary>aDelta as in OnResizeWindow: a drag or a push to the right moves the window right.</summary>
        public void OnRepositionWindow(Vector2 aDelta)
        {
            m_Window.anchoredPosition -= aDelta;
        }
        #endregion

        #region Build
        private void Build()
        {
            m_Root = UGuiFactory.CreateBaseCanvas("CheatConsole", m_SortOrder);
            m_Root.transform.SetParent(transform, false);
            var canvas = m_Root.transform.GetChild(0);

            var windowImage = UGuiFactory.CreateImage2D("Window", canvas, null, null);
            windowImage.color = new Color(0.1f, 0.1f, 0.1f, 0.9f);
            m_Window = windowImage.rectTransform;
            // 90% by 85% of the screen, as DisplayOnGui's client area.
            m_Window.sizeDelta = new Vector2(Screen.width * 0.9f, Screen.height * 0.85f);
            m_Window.anchoredPosition = Vector2.zero;

            var topBar = UGuiFactory.CreateGuide("TopBar", m_Window);
            UGuiFactory.SnapToAnchorBounds(topBar, new Vector2(0.0f, 1.0f - TOP_BAR_HEIGHT), Vector2.one);
            AddTopButton(ESelectionState.EselectionPrevious, "<", topBar, 0.0f, 0.1f, () => OnSectionChangePressed(-1));
            AddTopButton(ESelectionState.EselectionNext, ">", topBar, 0.1f, 0.2f, () => OnSectionChangePressed(1));
            m_Title = UGuiFactory.CreateLabel("Title", string.Empty, m_FontSize, topBar);
            m_Title.color = Color.white;
            UGuiFactory.SnapToAnchorBounds(m_Title.rectTransform, new Vector2(0.2f, 0.0f), new Vector2(0.55f, 1.0f));
            AddTopButton(ESelectionState.EselectionRefresh, "Refresh", topBar, 0.55f, 0.7f, UpdateSectionPage);
            AddTopButton(ESelectionState.EselectionClose, "Close", topBar, 0.7f, 0.85f, () => CheatManager.Instance.HideCheats());
            var move = AddHandle(ESelectionState.EselectionWindow, "Move", topBar, new Vector2(0.85f, 0.0f), Vector2.one);
            move.m_OnDeltaPositionChanged = OnRepositionWindow;

            m_ScrollView = UGuiFactory.CreateScrollView("Cheats", null, null, m_Window, false, true);
            UGuiFactory.SnapToAnchorBounds((RectTransform)m_ScrollView.transform, Vector2.zero, new Vector2(1.0f - SIDE_BAR_WIDTH, 1.0f - TOP_BAR_HEIGHT));
            var resize = AddHandle(ESelectionState.EselectionResize, "Resize", m_Window, new Vector2(1.0f - SIDE_BAR_WIDTH, 0.0f), new Vector2(1.0f, 0.1f));
            resize.m_OnDeltaPositionChanged = OnResizeWindow;

            m_Selection = UGuiFactory.CreateImage2D("Selection", m_Window, null, null);
            m_Selection.raycastTarget = false;
            ToggleSelectionColor(false);
            PlaceSelection(m_Handles[(int)ESelectionState.EselectionPrevious]);
        }

        private void AddTopButton(ESelectionState aState, string aLabel, Transform aParent, float aMinX, float aMaxX, UnityAction aAction)
        {
            var button = UGuiFactory.CreateButtonWithLabel(aState.ToString(), aLabel, m_FontSize, aParent, null, null);
            var rect = (RectTransform)button.transform;
            UGuiFactory.SnapToAnchorBounds(rect, new Vector2(aMinX, 0.0f), new Vector2(aMaxX, 1.0f));
            button.onClick.AddListener(aAction);
            m_Handles[(int)aState] = rect;
        }

        private UGuiFactory.SimpleDraggable AddHandle(ESelectionState aState, string aLabel, Transform aParent, Vector2 aMin, Vector2 aMax)
        {
            var handle = UGuiFactory.CreateSimpleDraggable(aState.ToString(), aParent, null, null);
            UGuiFactory.SnapToAnchorBounds(handle.rectTransform, aMin, aMax);
            var label = UGuiFactory.CreateLabel("Label", aLabel, m_FontSize, handle.transform);
            UGuiFactory.SnapToAnchorBounds(label.rectTransform, Vector2.zero, Vector2.one);
            m_Handles[(int)aState] = handle.rectTransform;
            return handle;
        }

        /// <summary>
        /// Builds a word keyboard for CheatControllerInput.m_CustomWordKeyboard: a "Result" text
        /// and the 42 keys under "Keys". It is left inactive; it wakes when a line first opens it.
        /// </summary>
        public static CheatWordKeyboard CreateWordKeyboard(string aName, int aFontSize)
        {
            var keyboardObject = new GameObject(aName);
            keyboardObject.SetActive(false);
            keyboardObject.AddComponent<RectTransform>();
            var background = UGuiFactory.CreateImage2D("Background", keyboardObject.transform, null, null);
            background.color = new Color(0.2f, 0.2f, 0.2f, 1.0f);
            UGuiFactory.SnapToAnchorBounds(background.rectTransform, Vector2.zero, Vector2.one);
            var result = UGuiFactory.CreateLabel("Result", string.Empty, aFontSize, keyboardObject.transform);
            UGuiFactory.SnapToAnchorBounds(result.rectTransform, new Vector2(0.0f, 0.8f), Vector2.one);

            var keys = UGuiFactory.CreateGuide("Keys", keyboardObject.transform);
            UGuiFactory.SnapToAnchorBounds(keys, Vector2.zero, new Vector2(1.0f, 0.8f));
            for (var row = 0; row < WORD_KEYBOARD_ROWS.Length; row++)
            {
                var characters = WORD_KEYBOARD_ROWS[row];
                for (var column = 0; column < characters.Length; column++)
                {
                    var image = UGuiFactory.CreateImage2D("Key" + row + "_" + column, keys, null, null);
                    UGuiFactory.SnapToAnchorBounds(image.rectTransform,
                        new Vector2((float)column / characters.Length, 1.0f - (row + 1.0f) / WORD_KEYBOARD_ROWS.Length),
                        new Vector2((column + 1.0f) / characters.Length, 1.0f - (float)row / WORD_KEYBOARD_ROWS.Length));
                    var key = image.gameObject.AddComponent<CheatKeyboardKey>();
                    key.m_Character = characters[column];
                    key.m_Type = KeyType(characters[column]);
                    key.m_Background = image;
                    key.m_Label = UGuiFactory.CreateLabel("Label", KeyLabel(key.m_Type, characters[column]), aFontSize, image.transform);
                    UGuiFactory.SnapToAnchorBounds(key.m_Label.rectTransform, Vector2.zero, Vector2.one);
                }
            }
            return keyboardObject.AddComponent<CheatWordKeyboard>();
        }

        private static CheatKeyboardKey.ECheatKeyType KeyType(char aCharacter)
        {
            switch (aCharacter)
            {
                case '\b': return CheatKeyboardKey.ECheatKeyType.CheatKeyTypeBackspace;
                case '\n': return CheatKeyboardKey.ECheatKeyType.CheatKeyTypeEnter;
                case ' ': return CheatKeyboardKey.ECheatKeyType.CheatKeyTypeSpace;
                case SHIFT_KEY: return CheatKeyboardKey.ECheatKeyType.CheatKeyTypeShift;
                default: return CheatKeyboardKey.ECheatKeyType.CheatKeyTypeClassic;
            }
        }

        private static string KeyLabel(CheatKeyboardKey.ECheatKeyType aType, char aCharacter)
        {
            return aType == CheatKeyboardKey.ECheatKeyType.CheatKeyTypeClassic ? aCharacter.ToString() : aType.ToString().Substring("CheatKeyType".Length);
        }
        #endregion

        /// <summary>
        /// One line of the console: the cheat's title, a field for each value (a toggle for a
        /// bool, else a text field typed on a keyboard, or stepped with left and right on a
        /// slider cheat) and OK. Left and right move the focus between them.
        /// </summary>
        public class CheatLineDisplay : MonoBehaviour
        {
            private const float TITLE_WIDTH = 0.4f;
            private const float OK_WIDTH = 0.15f;

            private MethodCheat m_MethodCheat;
            private object[] m_Values = new object[0];
            private Type[] m_Types = new Type[0];
            /// <summary>One field per value, then the OK button; empty for a key code cheat.</summary>
            private readonly List<Selectable> m_Items = new List<Selectable>();
            private int m_Focus;
            /// <summary>Set while a keyboard is open on a field, or a slider is grabbed.</summary>
            private bool m_IsSelected;
            private CheatKeyboard m_Keyboard;
            private string m_KeyText;

            public MethodCheat MethodCheat { get { return m_MethodCheat; } }

            /// <summary>The values the cheat runs with: the method's parameters, or the property's value.</summary>
            public object[] Values { get { return m_Values; } }

            public int Focus { get { return m_Focus; } }

            public RectTransform FocusedRect
            {
                get { return (RectTransform)(m_Items.Count > 0 ? m_Items[m_Focus].transform : transform); }
            }

            /// <summary>The line as shown, e.g. "Add item [gear, 10] OK".</summary>
            public string Text
            {
                get
                {
                    if (m_KeyText != null)
                    {
                        return m_MethodCheat.m_Cheat.Title + " " + m_KeyText;
                    }
                    return m_MethodCheat.m_Cheat.Title + " [" + string.Join(", ", m_Values.Select(ValueText)) + "] OK";
                }
            }

            public bool GetIsSelected()
            {
                return m_IsSelected;
            }

            internal void Setup(MethodCheat aCheat, int aFontSize)
            {
                m_MethodCheat = aCheat;
                var title = UGuiFactory.CreateLabel("Title", aCheat.m_Cheat.Title, aFontSize, transform);
                title.color = Color.white;
                UGuiFactory.SnapToAnchorBounds(title.rectTransform, Vector2.zero, new Vector2(TITLE_WIDTH, 1.0f));

                if (aCheat.m_Cheat.GetType() == typeof(CheatKeyCodeAttribute))
                {
                    // Display only, as in DisplayOnGui: the cheat runs from its key combination.
                    var manager = CheatManager.Instance;
                    m_KeyText = manager.m_FirstKey + " + " + manager.m_SecondKey + " + " + ((CheatKeyCodeAttribute)aCheat.m_Cheat).Key;
                    var keys = UGuiFactory.CreateLabel("Keys", m_KeyText, aFontSize, transform);
                    UGuiFactory.SnapToAnchorBounds(keys.rectTransform, new Vector2(TITLE_WIDTH, 0.0f), Vector2.one);
                    return;
                }

                if (aCheat.IsPropertyCheat)
                {
                    m_Types = new[] { aCheat.m_Get.ReturnType };
                    m_Values = new[] { ReadProperty() };
                }
                else
                {
                    m_Types = aCheat.m_Set.GetParameters().Select(p => p.ParameterType).ToArray();
                    // The method's values are the manager's: what is typed here stays for the next run.
                    m_Values = aCheat.m_ParameterValue ?? new object[0];
                }

                var fieldWidth = (1.0f - TITLE_WIDTH - OK_WIDTH) / Math.Max(1, m_Types.Length);
                for (var i = 0; i < m_Types.Length; i++)
                {
                    if (m_Values[i] == null && m_Types[i].IsValueType)
                    {
                        m_Values[i] = IsSlider(i) ? FromFloat(((CheatSliderAttribute)aCheat.m_Cheat).DefaultValue, m_Types[i]) : Activator.CreateInstance(m_Types[i]);
                    }
                    var index = i;
                    Selectable item;
                    if (m_Types[i] == typeof(bool))
                    {
                        var toggle = UGuiFactory.CreateToggle("Value" + i, null, null, transform);
                        toggle.isOn = (bool)m_Values[i];
                        toggle.onValueChanged.AddListener(aOn => m_Values[index] = aOn);
                        item = toggle;
                    }
                    else
                    {
                        var field = UGuiFactory.CreateInputField("Value" + i, aFontSize, null, null, transform);
                        field.text = ValueText(m_Values[i]);
                        field.onEndEdit.AddListener(aText => ApplyText(index, aText));
                        item = field;
                    }
                    var left = TITLE_WIDTH + i * fieldWidth;
                    UGuiFactory.SnapToAnchorBounds((RectTransform)item.transform, new Vector2(left, 0.0f), new Vector2(left + fieldWidth, 1.0f));
                    m_Items.Add(item);
                }

                var ok = UGuiFactory.CreateButtonWithLabel("OK", "OK", aFontSize, transform, null, null);
                UGuiFactory.SnapToAnchorBounds((RectTransform)ok.transform, new Vector2(1.0f - OK_WIDTH, 0.0f), Vector2.one);
                ok.onClick.AddListener(Run);
                m_Items.Add(ok);
            }

            public void OnSubmit(BaseEventData aEventData)
            {
                if (m_Keyboard != null)
                {
                    m_Keyboard.OnSubmit(aEventData);
                    return;
                }
                if (m_IsSelected)
                {
                    // Releases a grabbed slider.
                    m_IsSelected = false;
                    return;
                }
                if (m_Items.Count == 0)
                {
                    return;
                }
                if (m_Focus == m_Items.Count - 1)
                {
                    Run();
                }
                else if (m_Items[m_Focus] is Toggle)
                {
                    var toggle = (Toggle)m_Items[m_Focus];
                    toggle.isOn = !toggle.isOn;
                }
                else if (IsSlider(m_Focus))
                {
                    m_IsSelected = true;
                }
                else
                {
                    OpenKeyboard(m_Focus);
                }
            }

            public void OnCancel(BaseEventData aEventData)
            {
                if (m_Keyboard != null)
                {
                    m_Keyboard.OnCancel(aEventData);
                    return;
                }
                m_IsSelected = false;
            }

            /// <summary>
            /// True when the line used the move: the keyboard's or the slider's while selected,
            /// else a focus change. A move right past OK is not used.
            /// </summary>
            public bool OnMove(AxisEventData aEventData)
            {
                if (m_Keyboard != null)
                {
                    m_Keyboard.OnMove(aEventData);
                    return true;
                }
                if (m_IsSelected)
                {
                    if (aEventData.moveDir == MoveDirection.Left || aEventData.moveDir == MoveDirection.Right)
                    {
                        StepSlider(m_Focus, aEventData.moveDir == MoveDirection.Right ? 1 : -1);
                    }
                    return true;
                }
                switch (aEventData.moveDir)
                {
                    case MoveDirection.Left:
                        m_Focus = Math.Max(0, m_Focus - 1);
                        return true;
                    case MoveDirection.Right:
                        if (m_Focus < m_Items.Count - 1)
                        {
                            m_Focus++;
                            return true;
                        }
                        return false;
                }
                return false;
            }

            private void Run()
            {
                CheatManager.RunCheat(m_MethodCheat, m_Values);
                if (m_MethodCheat.IsPropertyCheat)
                {
                    m_Values[0] = ReadProperty();
                    ShowValue(0);
                }
            }

            private object ReadProperty()
            {
                try
                {
                    return m_MethodCheat.m_Get.Invoke(null, null);
                }
                catch (Exception e)
                {
                    var cause = e.InnerException ?? e;
                    CheatManager.s_Logger.Error("DisplayUGui : reading " + m_MethodCheat.m_Cheat.Title + " failed: " + cause.Message, this);
                    return null;
                }
            }

            private bool IsSlider(int aIndex)
            {
                var type = m_Types[aIndex];
                return m_MethodCheat.m_Cheat.GetType() == typeof(CheatSliderAttribute) && type.IsPrimitive && type != typeof(bool) && type != typeof(char);
            }

            private void StepSlider(int aIndex, int aDirection)
            {
                var slider = (CheatSliderAttribute)m_MethodCheat.m_Cheat;
                var type = m_Types[aIndex];
                var step = type == typeof(float) || type == typeof(double) ? (slider.MaxSlider - slider.MinSlider) / 20.0f : 1.0f;
                var value = Convert.ToSingle(m_Values[aIndex], CultureInfo.InvariantCulture) + aDirection * step;
                m_Values[aIndex] = FromFloat(Mathf.Clamp(value, slider.MinSlider, slider.MaxSlider), type);
                ShowValue(aIndex);
            }

            private void OpenKeyboard(int aIndex)
            {
                var type = m_Types[aIndex];
                var keyboard = CheatControllerInput.s_WordKeyboard;
                if (type != typeof(string) && !type.IsEnum && CheatControllerInput.s_NumKeyboard != null)
                {
                    keyboard = CheatControllerInput.s_NumKeyboard;
                }
                if (keyboard == null)
                {
                    CheatManager.s_Logger.Warn("DisplayUGui : no keyboard to type " + m_MethodCheat.m_Cheat.Title + ".", this);
                    return;
                }

                m_Keyboard = keyboard;
                m_IsSelected = true;
                keyboard.Open(ValueText(m_Values[aIndex]), aText =>
                {
                    CloseKeyboard();
                    ApplyText(aIndex, aText);
                }, CloseKeyboard);
            }

            private void CloseKeyboard()
            {
                m_Keyboard = null;
                m_IsSelected = false;
            }

            /// <summary>
            /// Takes typed text as the value aIndex when it reads as its type (kept within a
            /// slider's bounds); otherwise the value stays and a warning is logged.
            /// </summary>
            private void ApplyText(int aIndex, string aText)
            {
                object value;
                if (CheatManager.TryParseArgument(aText, m_Types[aIndex], out value))
                {
                    if (IsSlider(aIndex))
                    {
                        var slider = (CheatSliderAttribute)m_MethodCheat.m_Cheat;
                        value = FromFloat(Mathf.Clamp(Convert.ToSingle(value, CultureInfo.InvariantCulture), slider.MinSlider, slider.MaxSlider), m_Types[aIndex]);
                    }
                    m_Values[aIndex] = value;
                }
                else
                {
                    CheatManager.s_Logger.Warn("DisplayUGui : '" + aText + "' is not a " + m_Types[aIndex].Name + " for " + m_MethodCheat.m_Cheat.Title + ".", this);
                }
                ShowValue(aIndex);
            }

            private void ShowValue(int aIndex)
            {
                var toggle = m_Items[aIndex] as Toggle;
                if (toggle != null)
                {
                    toggle.SetIsOnWithoutNotify(m_Values[aIndex] is bool && (bool)m_Values[aIndex]);
                }
                else
                {
                    ((InputField)m_Items[aIndex]).text = ValueText(m_Values[aIndex]);
                }
            }

            private static object FromFloat(float aValue, Type aType)
            {
                return Convert.ChangeType(aType == typeof(float) || aType == typeof(double) ? aValue : Mathf.Round(aValue), aType, CultureInfo.InvariantCulture);
            }

            private static string ValueText(object aValue)
            {
                return Convert.ToString(aValue, CultureInfo.InvariantCulture) ?? string.Empty;
            }
        }
    }
}
