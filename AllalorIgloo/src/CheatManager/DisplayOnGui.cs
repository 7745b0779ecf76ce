/*
 * Draws the cheat list with Unity's immediate-mode GUI. SetContent groups the supplied cheats by
 * category and sorts them. While ShowContent has enabled it, each OnGUI pass draws a Close button
 * and then a scrolling column of category headers, each followed by one row per cheat. A row shows
 * either a key combination, or an input widget per value plus an OK button that invokes the cheat
 * by reflection. Edited values round-trip through each MethodCheat's m_ParameterValue:
 * MethodButtonCallback returns the array it edited, and MethodsContentDisplay stores it for the
 * next pass. Styles are static, built lazily on the first visible pass, and scaled from physical
 * sizes by Screen.dpi.
 */
using System.Collections.Generic;
using System.Text;
using Allalor.Igloo.CheatManager.GUI;
using Allalor.Igloo.CheatManager.MonoExtention;
using UnityEngine;
using MethodCheat = Allalor.Igloo.CheatManager.CheatManager.MethodCheat;
using CategoryCheat = Allalor.Igloo.CheatManager.CheatManager.CategoryCheat;

namespace Allalor.Igloo.CheatManager
{
    /// <summary>
    /// This class manage the creation of the UI.
    /// </summary>
    public class DisplayOnGui : MonoBehaviour, IDisplayCheat
    {
        //The scroll view used in the GUI.
        private Vector2 m_Scroll = Vector2.zero;
        //The client area, AKA the scrollable part of the GUI.
        private Rect m_ClientAreaRect = new Rect(0, 0, Screen.width * 0.9f, Screen.height * 0.85f);
        //List of current categories
        private readonly List<string> m_Category = new List<string>();
        //Dictionary where each entry is a category with the list of methods in it.
        private readonly Dictionary<string, List<MethodCheat>> m_CatMethods = new Dictionary<string, List<MethodCheat>>();

        /// <summary>
        /// These styles are shared by all instances and built once by InitGUIStyles; ResizeExt
        /// later changes fixedHeight on these same objects.
        /// </summary>
        private static GUIStyle DefaultLabelStyle;
        private static GUIStyle HeaderLabelStyle;
        private static GUIStyle MethodLabelStyle;
        private static GUIStyle MethodButtonStyle;
        private static GUIStyle CloseButtonStyle;
        private static GUIStyle CheckBoxStyle;
        private static GUIStyle SliderStyle;
        private static GUIStyle SliderThumbStyle;
        private static GUIStyle TextFieldStyle;

        /// <summary>
        /// Sizes are expressed in inches, as pixels at a 96 DPI reference divided by 96, and are
        /// multiplied by Screen.dpi when the styles are built. Example: the 20-pixel button height
        /// is 0.208 inch, which at 326 DPI becomes about 67.9 pixels.
        /// </summary>
        private static readonly float DPI_REF = 96.0f;
        private static readonly Vector2 BUTTON_PHYSICAL_SIZE = new Vector2(30.0f / DPI_REF, 20.0f / DPI_REF);
        private static readonly Vector2 DEFAULT_INPUT_AREA_SIZE = new Vector2(200.0f / DPI_REF, 20.0f / DPI_REF);
        private static readonly float CHECKBOX_PHYSICAL_SIZE = 20.0f / DPI_REF;
        private static readonly Vector2 SLIDER_PHYSICAL_SIZE = new Vector2(DEFAULT_INPUT_AREA_SIZE.x, 15.0f / DPI_REF);
        private static readonly Vector2 SLIDER_THUMB_PHYSICAL_SIZE = new Vector2(15.0f / DPI_REF, 15.0f / DPI_REF);


        /// <summary>
        /// Groups cheats by their category string, adding the category name and its list the first
        /// time that name appears. Nothing is cleared first, so repeated calls add to the groups
        /// already held. The category names are then sorted with List.Sort's default comparer, and
        /// each list is sorted by Order.
        /// </summary>
        public void SetContent(List<MethodCheat> aMethods)
        {
            var lCat = string.Empty;
            foreach (var method in aMethods)
            {
                lCat = method.m_Cheat.Category;
                if (!m_Category.Contains(lCat))
                {
                    m_Category.Add(lCat);
                }
                if (!m_CatMethods.ContainsKey(lCat))
                {
                    m_CatMethods.Add(lCat, new List<MethodCheat>());
                }
                m_CatMethods[lCat].Add(method);
            }

            //We sort stuffs
            m_Category.Sort();
            var methods = m_CatMethods.Values;
            foreach (var method in methods)
            {
                method.Sort((x, y) =>
                {
                    var orderCompareTo = x.m_Cheat.Order.CompareTo(y.m_Cheat.Order);
                    // Ties in Order are broken by an ordinal Title comparison. Example: (1,"b"),
                    // (1,"A"), (0,"z") sort to "z", "A", "b", because ordinal comparison puts
                    // uppercase letters before lowercase ones.
                    return orderCompareTo == 0 ? string.Compare(x.m_Cheat.Title, y.m_Cheat.Title, System.StringComparison.Ordinal) : orderCompareTo;
                });
            }
        }

        public void SetCategories(List<CategoryCheat> aCategories)
        {
        }

        public void HideContent()
        {
            m_ScreenShow = false;
        }

        public void ShowContent()
        {
            m_ScreenShow = true;
        }

        /// <summary>
        /// Read by OnGUI; nothing is drawn until ShowContent sets it.
        /// </summary>
        bool m_ScreenShow;
        /// <summary>
        /// Called each frame for display the GUI
        /// </summary>
        public void OnGUI()
        {
            if (!m_ScreenShow)
            {
                //if we are not monitoring, we leave
                return;
            }

            // Styles are built here rather than at load because they copy from GUI.skin, which
            // Unity only allows inside OnGUI.
            InitGUIStyles();

            // The Close button sits above the scroll view. Below it, m_Scroll is passed by ref so
            // the scroll offset persists between passes, and the area keeps the 90% by 85% screen
            // size taken when the component was created.
            if (GUILayout.Button("Close", CloseButtonStyle))
            {
                CheatManager.Instance.HideCheats();
            }

            //begin scroll view section.
            using (AllalorGUILayout.ScrollView(ref m_Scroll, UnityEngine.GUI.skin.box, GUILayout.Width(m_ClientAreaRect.width), GUILayout.Height(m_ClientAreaRect.height)))
            {
                //This block contained verticaly all our widgets.
                using (AllalorGUILayout.Vertical())
                {
                    //for each category we have to display
                    foreach (var category in m_Category)
                    {
                        //we open an horizontal block for the header
                        using (AllalorGUILayout.Horizontal(UnityEngine.GUI.skin.box))
                        {
                            //we fill this block.
                            GUILayout.FlexibleSpace();
                            // ResizeExt sets the shared header style's height to this title's
                            // measured height before the label is laid out.
                            GUILayout.Label(category, ResizeExt(HeaderLabelStyle, category));
                            GUILayout.FlexibleSpace();
                        }
                        //We display what we need in the current section.
                        MethodsContentDisplay(category, m_CatMethods);
                    }
                }
            }
        }

        /// <summary>
        /// Each style is created only while its static is null, so later changes to Screen.dpi or
        /// to the skin are not picked up. Derived styles copy one built earlier, so the order of
        /// these blocks matters: the header and method label styles need DefaultLabelStyle, and
        /// CloseButtonStyle needs MethodButtonStyle.
        /// </summary>
        void InitGUIStyles()
        {
            if (DefaultLabelStyle == null)
            {
                // Font size example: 12 pixels at 96 DPI is 0.125 inch, so at 326 DPI the size is
                // (int)40.75 = 40.
                DefaultLabelStyle = new GUIStyle(UnityEngine.GUI.skin.label)
                {
                    fontSize = (int)((12.0f / DPI_REF) * Screen.dpi)
                };
            }
            if (HeaderLabelStyle == null)
            {
                // The normal state is replaced by a fresh GUIStyleState that sets only a gray text
                // colour.
                HeaderLabelStyle = new GUIStyle(DefaultLabelStyle)
                {
                    normal = new GUIStyleState { textColor = Color.gray }
                };
            }
            if (MethodLabelStyle == null)
            {
                MethodLabelStyle = new GUIStyle(DefaultLabelStyle);
            }
            if (MethodButtonStyle == null)
            {
                MethodButtonStyle = new GUIStyle(UnityEngine.GUI.skin.button)
                {
                    fontSize = (int)((12.0f / DPI_REF) * Screen.dpi),
                    fixedHeight = (BUTTON_PHYSICAL_SIZE.y) * Screen.dpi,
                    padding = new RectOffset(5, 5, 5, 5)
                };
            }
            if (CloseButtonStyle == null)
            {
                CloseButtonStyle = new GUIStyle(MethodButtonStyle);
            }
            if (CheckBoxStyle == null)
            {
                // Image-only toggle sized to a square of one reference size per side, with left
                // and top padding each equal to that full side.
                CheckBoxStyle = new GUIStyle(UnityEngine.GUI.skin.toggle)
                {
                    border = new RectOffset(0, 0, 0, 0),
                    overflow = new RectOffset(0, 0, 0, 0),
                    imagePosition = ImagePosition.ImageOnly,
                    padding = new RectOffset((int)(CHECKBOX_PHYSICAL_SIZE * Screen.dpi), 0, (int)(CHECKBOX_PHYSICAL_SIZE * Screen.dpi), 0),
                    fixedWidth = (CHECKBOX_PHYSICAL_SIZE) * Screen.dpi,
                    fixedHeight = (CHECKBOX_PHYSICAL_SIZE) * Screen.dpi
                };
            }
            if (SliderStyle == null)
            {
                SliderStyle = new GUIStyle(UnityEngine.GUI.skin.horizontalSlider)
                {
                    fixedWidth = SLIDER_PHYSICAL_SIZE.x * Screen.dpi,
                    fixedHeight = SLIDER_PHYSICAL_SIZE.y * Screen.dpi
                };
            }
            if (SliderThumbStyle == null)
            {
                SliderThumbStyle = new GUIStyle(UnityEngine.GUI.skin.horizontalSliderThumb)
                {
                    fixedWidth = SLIDER_THUMB_PHYSICAL_SIZE.x * Screen.dpi,
                    fixedHeight = SLIDER_THUMB_PHYSICAL_SIZE.y * Screen.dpi
                };


            }
            if (TextFieldStyle == null)
            {
                TextFieldStyle = new GUIStyle(UnityEngine.GUI.skin.textField)
                {
                    fontSize = (int)((12.0f / DPI_REF) * Screen.dpi),
                    fixedWidth = DEFAULT_INPUT_AREA_SIZE.x * Screen.dpi,
                    fixedHeight = DEFAULT_INPUT_AREA_SIZE.y * Screen.dpi
                };
            }
        }

        void MethodsContentDisplay(string aCategory, Dictionary<string, List<MethodCheat>> aMethods)
        {
            // A category with no cheat list draws nothing below its header.
            if (!aMethods.ContainsKey(aCategory))
            {
                return;
            }
            var catsMethList = aMethods[aCategory];
            for (var i = 0; i < catsMethList.Count; i++)
            {
                // Each row returns its edited argument array, which is stored back into the list
                // entry so the next pass starts from it; key-code rows store null.
                var tMethod = catsMethList[i];
                tMethod.m_ParameterValue = MethodDisplay(tMethod);
                catsMethList[i] = tMethod;
            }
        }

        /// <summary>
        /// Changes and returns the given style itself, not a copy: fixedHeight becomes the height
        /// this content needs and stays on the shared static style until another call changes it.
        /// </summary>
        public static GUIStyle ResizeExt(GUIStyle aStyle, string aContent)
        {
            aStyle.fixedHeight = aStyle.CalcSize(new GUIContent(aContent)).y;
            return aStyle;
        }

        object[] MethodDisplay(MethodCheat aMethodCheat)
        {
            //We open an horizontal section
            using (AllalorGUILayout.Horizontal())
            {
                //if the cheat is a key code cheat we do special display
                if (aMethodCheat.m_Cheat.GetType() == typeof(CheatKeyCodeAttribute))
                {
                    MethodKeyCodeCallback(aMethodCheat);
                    return null;
                }

                return MethodButtonCallback(aMethodCheat);
            }
        }

        void MethodKeyCodeCallback(MethodCheat aMethodCheat)
        {
            GUILayout.Label(aMethodCheat.m_Cheat.Title, ResizeExt(HeaderLabelStyle, aMethodCheat.m_Cheat.Title));
            GUILayout.FlexibleSpace();
            // The combination is shown as the manager's m_FirstKey and m_SecondKey followed by
            // this cheat's Key, joined by " + ", in a box using the header style.
            var keyStr = new StringBuilder();
            keyStr.Append(CheatManager.Instance.m_FirstKey);
            keyStr.Append(" + ");
            keyStr.Append(CheatManager.Instance.m_SecondKey);
            keyStr.Append(" + ");
            keyStr.Append(((CheatKeyCodeAttribute)aMethodCheat.m_Cheat).Key);
            GUILayout.Box(keyStr.ToString(), ResizeExt(HeaderLabelStyle, keyStr.ToString()));
        }

        object[] MethodButtonCallback(MethodCheat aMethodCheat)
        {
            GUILayout.Label(aMethodCheat.m_Cheat.Title, ResizeExt(MethodLabelStyle, aMethodCheat.m_Cheat.Title));
            GUILayout.FlexibleSpace();

            // Property cheats have no parameter list; their single value is typed by the getter's
            // return type. On the first pass m_ParameterValue is null, so the getter is invoked
            // with a null target to seed a one-element array with the current value. Later passes
            // keep the edited value instead of reading the getter again.
            var parameters = aMethodCheat.IsPropertyCheat ? null : aMethodCheat.m_Set.GetParameters();
            var param = aMethodCheat.m_ParameterValue;
            if (aMethodCheat.IsPropertyCheat && param == null)
            {
                param = new[] { aMethodCheat.m_Get.Invoke(null, null) };
            }
            // Method cheats with parameters get one widget per parameter, stacked vertically. Each
            // widget is chosen by the parameter's declared type and writes back into the same
            // array slot.
            if (parameters != null && parameters.Length > 0 && !aMethodCheat.IsPropertyCheat)
            {
                using (AllalorGUILayout.Vertical())
                {
                    for (var i = 0; i < parameters.Length; i++)
                    {
                        param[i] = DisplayParam(aMethodCheat, param[i], parameters[i].ParameterType);
                    }
                }
            }
            else if (aMethodCheat.IsPropertyCheat)
            {
                param[0] = DisplayParam(aMethodCheat, param[0], aMethodCheat.m_Get.ReturnType);
            }

            // The cheat runs only when OK is clicked; the widgets edit the array on every pass
            // without invoking anything. m_Set is invoked with a null target, which reflection
            // accepts only for static methods.
            if (GUILayout.Button("OK", ResizeExt(MethodButtonStyle, "OK")))
            {
                aMethodCheat.m_Set.Invoke(null, param);
            }
            // The array is returned whether or not OK was clicked, so edits survive to the next
            // pass.
            return param;
        }

        /// <summary>
        /// Chooses a widget by exact type: bool, the three integer types, float and string. Any
        /// other type gets no widget and its value passes through unchanged.
        /// </summary>
        private static object DisplayParam(MethodCheat aMethodCheat, object aResValue, System.Type aType)
        {
            var param = aResValue;
            param = param is System.IConvertible ? System.Convert.ChangeType(param, typeof(object)) : param;

            if (aType == typeof(bool))
            {
                param = DisplayBool(aMethodCheat, param);
            }
            else if (aType == typeof(short) || aType == typeof(int) || aType == typeof(long))
            {
                // short and long also go through the int path; the value is boxed back as the
                // parameter's type so that Invoke accepts it.
                param = System.Convert.ChangeType(DisplayInt(aMethodCheat, param), aType);
            }
            else if (aType == typeof(float))
            {
                param = DisplayFloat(aMethodCheat, param);
            }
            else if (aType == typeof(string))
            {
                param = DisplayString(aMethodCheat, param);
            }
            param = param is System.IConvertible ? System.Convert.ChangeType(param, typeof(object)) : param;
            return param;
        }

        private static object DisplayBool(MethodCheat aMethodCheat, object aParam)
        {
                // A null value shows as an unchecked box.
                var param = aParam ?? default(bool);
                return GUILayout.Toggle((bool)param, string.Empty, CheckBoxStyle);
        }

        private static object DisplayInt(MethodCheat aMethodCheat, object aParam)
        {
            var param = aParam;
            // Exact attribute type test: only CheatSliderAttribute cheats get a slider, and every
            // other cheat gets a text field.
            if (aMethodCheat.m_Cheat.GetType() == typeof(CheatSliderAttribute))
            {
                var res = (CheatSliderAttribute)aMethodCheat.m_Cheat;

                if (param == null)
                {
                    // With no value yet, the slider starts at the attribute's default, truncated
                    // to int.
                    param = (int)res.DefaultValue;
                }

                // The slider works in floats and the result is truncated toward zero. Dragging to
                // 4.9 gives 4. A short or long value comes back boxed as its own type.
                param = (int)GUILayout.HorizontalSlider(System.Convert.ToInt32(param), res.MinSlider, res.MaxSlider, SliderStyle, SliderThumbStyle, GUILayout.Width(DEFAULT_INPUT_AREA_SIZE.x * Screen.dpi));
            }
            else
            {
                if (param == null)
                {
                    param = 0;
                }

                // The field is redrawn from param on every pass, so text that does not parse as an
                // int is dropped. Typing 12a leaves param at 12 and the field shows 12 again on
                // the next pass; clearing the field likewise restores the old number.
                var tmp = GUILayout.TextField(param.ToString(), TextFieldStyle);
                var newNb = 0;
                if (int.TryParse(tmp, out newNb))
                {
                    param = newNb;
                }
            }
            return param;
        }

        private static object DisplayFloat(MethodCheat aMethodCheat, object aParam)
        {
            var param = aParam;
            if (aMethodCheat.m_Cheat.GetType() == typeof(CheatSliderAttribute))
            {
                var res = (CheatSliderAttribute)aMethodCheat.m_Cheat;

                if (param == null)
                {
                    // An unset slider value starts at the attribute's default.
                    param = res.DefaultValue;
                }

                param = GUILayout.HorizontalSlider((float)param, res.MinSlider, res.MaxSlider, SliderStyle, SliderThumbStyle, GUILayout.Width(DEFAULT_INPUT_AREA_SIZE.x * Screen.dpi)); 
            }
            else
            {
                if (param == null)
                {
                    param = 0f;
                }

                // Same round trip as the int field. float.TryParse here uses the current culture,
                // so the decimal separator follows that culture, and an entry such as 1.5x keeps
                // the previous value.
                var tmp = GUILayout.TextField(param.ToString(), TextFieldStyle);
                float newNb = 0f;
                if (float.TryParse(tmp, out newNb))
                {
                    param = newNb;
                }
            }
            return param;
        }

        private static object DisplayString(MethodCheat aMethodCheat, object aParam)
        {
                // A null value shows as an empty field. The returned text replaces the value on
                // every pass, so any edit is kept without parsing.
                var param = aParam ?? string.Empty;
                return GUILayout.TextField(param.ToString(), TextFieldStyle);
        }
    }
}
