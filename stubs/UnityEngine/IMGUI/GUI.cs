// Stand-in for Unity's immediate-mode GUI: GUI, GUILayout, GUILayoutOption and GUISkin (the Unity
// engine is not rebuilt here). Nothing is drawn. Each control drawn during a frame's OnGUI calls is
// recorded in GUIRecorder, a transcript that a test or an example reads (labels, boxes, buttons,
// toggles, text fields and sliders with their text and values, indented by layout group). A control
// returns what the user did only when GUIRecorder was told so before the frame: a click on a button
// with a given label, a toggle flipped, text typed in a field, a slider moved. The record is cleared
// and queued input is matched when EngineLoop starts the frame's OnGUI phase (EngineLoop.OnGUIPhase);
// queued input that no control took during one OnGUI phase is dropped.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum GUIControl
    {
        Label,
        Box,
        Button,
        Toggle,
        TextField,
        Slider
    }

    /// <summary>One control drawn in the last OnGUI phase (stand-in record).</summary>
    public sealed class GUIRecord
    {
        public GUIControl Control { get; internal set; }
        public string Text { get; internal set; }
        /// <summary>The value the control returned: clicked (Button), state (Toggle), text (TextField), value (Slider).</summary>
        public object Value { get; internal set; }
        /// <summary>True when queued input changed what the control returned.</summary>
        public bool Changed { get; internal set; }
        public int Depth { get; internal set; }

        public override string ToString()
        {
            string value = Value is float f ? f.ToString(CultureInfo.InvariantCulture) : Value?.ToString();
            bool shown = Control == GUIControl.Toggle || Control == GUIControl.TextField || Control == GUIControl.Slider;
            return new string(' ', Depth * 2) + Control + " \"" + Text + "\"" + (shown ? " = " + value : string.Empty) + (Changed ? " *" : string.Empty);
        }
    }

    /// <summary>
    /// Stand-in only: the transcript of the controls drawn in the last OnGUI phase and the input
    /// the next one receives. A queued input goes to the aIndex-th matching control drawn after
    /// the label aAfterLabel (counting from 0 again at each label), or from the start of the frame
    /// when aAfterLabel is null.
    /// </summary>
    public static class GUIRecorder
    {
        sealed class Pending
        {
            public GUIControl Control;
            public string Text;
            public string After;
            public int Index;
            public object Value;
            public int Count;
            public bool Seen;
        }

        static readonly List<GUIRecord> s_Records = new List<GUIRecord>();
        static readonly List<Pending> s_Pending = new List<Pending>();
        static readonly Stack<string> s_Groups = new Stack<string>();
        static string s_LastLabel;

        static GUIRecorder()
        {
            EngineLoop.OnGUIPhase += BeginFrame;
        }

        public static IReadOnlyList<GUIRecord> Records { get { return s_Records; } }

        public static string Transcript
        {
            get { return string.Join("\n", s_Records.Select(r => r.ToString())); }
        }

        /// <summary>Clicks the button whose label is aText.</summary>
        public static void Click(string aText, string aAfterLabel = null, int aIndex = 0)
        {
            Queue(GUIControl.Button, aText, aAfterLabel, aIndex, true);
        }

        /// <summary>Clicks a toggle, which flips it.</summary>
        public static void ClickToggle(string aAfterLabel, int aIndex = 0)
        {
            Queue(GUIControl.Toggle, null, aAfterLabel, aIndex, null);
        }

        /// <summary>Replaces the text of a text field with aText, as if typed.</summary>
        public static void Type(string aText, string aAfterLabel = null, int aIndex = 0)
        {
            Queue(GUIControl.TextField, null, aAfterLabel, aIndex, aText ?? string.Empty);
        }

        /// <summary>Drags a slider to aValue (kept within its bounds).</summary>
        public static void Slide(float aValue, string aAfterLabel = null, int aIndex = 0)
        {
            Queue(GUIControl.Slider, null, aAfterLabel, aIndex, aValue);
        }

        /// <summary>Drops the transcript, the queued input and any open layout group.</summary>
        public static void Clear()
        {
            s_Records.Clear();
            s_Pending.Clear();
            s_Groups.Clear();
            s_LastLabel = null;
        }

        static void Queue(GUIControl aControl, string aText, string aAfter, int aIndex, object aValue)
        {
            s_Pending.Add(new Pending { Control = aControl, Text = aText, After = aAfter, Index = aIndex, Value = aValue });
        }

        static void BeginFrame()
        {
            if (s_Groups.Count > 0)
            {
                s_Groups.Clear();
                Debug.LogError("GUI Error: You are pushing more GUIClips than you are popping. Make sure they are balanced.");
            }
            s_Records.Clear();
            s_LastLabel = null;
            s_Pending.RemoveAll(p => p.Seen);
            foreach (Pending p in s_Pending)
            {
                p.Seen = true;
                p.Count = 0;
            }
        }

        internal static void PushGroup(string aKind) { s_Groups.Push(aKind); }

        internal static void PopGroup(string aKind)
        {
            if (s_Groups.Count == 0 || s_Groups.Peek() != aKind)
            {
                throw new ArgumentException("End" + aKind + ": Begin" + aKind + " must be called first.");
            }
            s_Groups.Pop();
        }

        /// <summary>Records a control and returns the queued input it takes, or null.</summary>
        internal static object Draw(GUIControl aControl, string aText, object aValue)
        {
            GUIRecord record = new GUIRecord { Control = aControl, Text = aText ?? string.Empty, Value = aValue, Depth = s_Groups.Count };
            s_Records.Add(record);
            if (aControl == GUIControl.Label)
            {
                s_LastLabel = record.Text;
                foreach (Pending p in s_Pending.Where(p => p.After != null)) { p.Count = 0; }
                return null;
            }
            Pending taken = null;
            foreach (Pending p in s_Pending)
            {
                if (p.Control != aControl || (p.Text != null && p.Text != record.Text) || (p.After != null && p.After != s_LastLabel))
                {
                    continue;
                }
                if (p.Count++ == p.Index && taken == null)
                {
                    taken = p;
                }
            }
            if (taken == null)
            {
                return null;
            }
            s_Pending.Remove(taken);
            record.Changed = true;
            return taken.Value ?? true;
        }

        internal static void SetValue(object aValue)
        {
            s_Records[s_Records.Count - 1].Value = aValue;
        }
    }

    public sealed class GUILayoutOption
    {
        internal readonly string m_Type;
        internal readonly float m_Value;

        internal GUILayoutOption(string type, float value)
        {
            m_Type = type;
            m_Value = value;
        }
    }

    public sealed class GUISkin : ScriptableObject
    {
        public GUIStyle box { get; set; } = new GUIStyle { name = "box" };
        public GUIStyle label { get; set; } = new GUIStyle { name = "label" };
        public GUIStyle button { get; set; } = new GUIStyle { name = "button", padding = new RectOffset(6, 6, 3, 3) };
        public GUIStyle toggle { get; set; } = new GUIStyle { name = "toggle" };
        public GUIStyle textField { get; set; } = new GUIStyle { name = "textfield", padding = new RectOffset(3, 3, 3, 3) };
        public GUIStyle horizontalSlider { get; set; } = new GUIStyle { name = "horizontalslider" };
        public GUIStyle horizontalSliderThumb { get; set; } = new GUIStyle { name = "horizontalsliderthumb" };
    }

    public static class GUI
    {
        static GUISkin s_Skin;

        public static GUISkin skin
        {
            get { return s_Skin ?? (s_Skin = new GUISkin()); }
            set { s_Skin = value; }
        }

        public static bool Button(Rect position, string text)
        {
            return GUILayout.Button(text);
        }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption("Height", height); }

        public static void Label(string text, params GUILayoutOption[] options) { GUIRecorder.Draw(GUIControl.Label, text, null); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUIRecorder.Draw(GUIControl.Label, text, null); }

        public static void Box(string text, params GUILayoutOption[] options) { GUIRecorder.Draw(GUIControl.Box, text, null); }
        public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { GUIRecorder.Draw(GUIControl.Box, text, null); }

        public static bool Button(string text, params GUILayoutOption[] options) { return Button(text, GUI.skin.button, options); }

        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            bool clicked = GUIRecorder.Draw(GUIControl.Button, text, false) != null;
            GUIRecorder.SetValue(clicked);
            return clicked;
        }

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return Toggle(value, text, GUI.skin.toggle, options); }

        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options)
        {
            if (GUIRecorder.Draw(GUIControl.Toggle, text, value) != null)
            {
                value = !value;
                GUIRecorder.SetValue(value);
            }
            return value;
        }

        public static string TextField(string text, params GUILayoutOption[] options) { return TextField(text, GUI.skin.textField, options); }

        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            if (GUIRecorder.Draw(GUIControl.TextField, text, text) is string typed)
            {
                text = typed;
                GUIRecorder.SetValue(text);
            }
            return text;
        }

        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
        {
            return HorizontalSlider(value, leftValue, rightValue, GUI.skin.horizontalSlider, GUI.skin.horizontalSliderThumb, options);
        }

        public static float HorizontalSlider(float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb, params GUILayoutOption[] options)
        {
            if (GUIRecorder.Draw(GUIControl.Slider, string.Empty, value) is float moved)
            {
                value = Mathf.Clamp(moved, Math.Min(leftValue, rightValue), Math.Max(leftValue, rightValue));
                GUIRecorder.SetValue(value);
            }
            return value;
        }

        public static void FlexibleSpace() { }

        public static void BeginHorizontal(params GUILayoutOption[] options) { GUIRecorder.PushGroup("Horizontal"); }
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { GUIRecorder.PushGroup("Horizontal"); }
        public static void EndHorizontal() { GUIRecorder.PopGroup("Horizontal"); }

        public static void BeginVertical(params GUILayoutOption[] options) { GUIRecorder.PushGroup("Vertical"); }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { GUIRecorder.PushGroup("Vertical"); }
        public static void EndVertical() { GUIRecorder.PopGroup("Vertical"); }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            GUIRecorder.PushGroup("ScrollView");
            return scrollPosition;
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options)
        {
            return BeginScrollView(scrollPosition, options);
        }

        public static void EndScrollView() { GUIRecorder.PopGroup("ScrollView"); }
    }
}
