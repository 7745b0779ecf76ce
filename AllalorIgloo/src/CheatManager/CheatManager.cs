using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Allalor.Igloo.CheatManager.MonoExtention;
using UnityEngine;

namespace Allalor.Igloo.CheatManager
{
    /// <summary>
    /// Collects the cheats, the static methods and properties marked with CheatAttribute in the
    /// loaded assemblies, and shows them through the IDisplayCheat on its GameObject or its
    /// children. A [CheatKeyCode] cheat also runs when m_FirstKey and m_SecondKey are held and its
    /// key is pressed.
    /// </summary>
    public class CheatManager : MonoSingleton<CheatManager>
    {
        /// <summary>
        /// One cheat: a method with the values of its parameters, or a property. A member with
        /// several attributes gives one MethodCheat for each.
        /// </summary>
        public struct MethodCheat
        {
            public CheatAttribute m_Cheat;
            /// <summary>The method, or the property's setter.</summary>
            public MethodInfo m_Set;
            /// <summary>The property's getter; null for a method.</summary>
            public MethodInfo m_Get;
            /// <summary>
            /// One value for each parameter of a method, seeded from the attribute's values, else
            /// the parameter's default value, else null. Null for a property: the displays start
            /// from the getter.
            /// </summary>
            public object[] m_ParameterValue;

            public bool IsPropertyCheat { get { return m_Get != null; } }
        }

        /// <summary>
        /// The cheats of one category, sorted by Order and then by Title.
        /// </summary>
        public class CategoryCheat
        {
            public string m_Name;
            public List<MethodCheat> m_Cheats = new List<MethodCheat>();
        }

        /// <summary>The two keys held with the key of a [CheatKeyCode] cheat.</summary>
        public KeyCode m_FirstKey = KeyCode.LeftControl;
        public KeyCode m_SecondKey = KeyCode.LeftShift;

        public static ILogger s_Logger = new LoggerUnity();

        private readonly List<MethodCheat> m_Cheats = new List<MethodCheat>();
        private List<CategoryCheat> m_Categories = new List<CategoryCheat>();
        private IDisplayCheat m_Display;

        public List<MethodCheat> Cheats { get { return m_Cheats; } }

        public List<CategoryCheat> Categories { get { return m_Categories; } }

        public bool IsShown { get; private set; }

        /// <summary>
        /// The display on this GameObject or a child, found on first use, with the cheats given
        /// to it.
        /// </summary>
        public IDisplayCheat Display
        {
            get
            {
                if (m_Display == null)
                {
                    SetDisplay(GetComponentInChildren<IDisplayCheat>(true));
                }
                return m_Display;
            }
        }

        protected override void Init()
        {
            m_Cheats.Clear();
            m_Cheats.AddRange(CollectCheats(AppDomain.CurrentDomain.GetAssemblies()));
            m_Categories = GroupByCategory(m_Cheats);
        }

        protected virtual void Start()
        {
            // Gives the cheats to the display and hides it before the first frame is shown.
            if (Display == null)
            {
                s_Logger.Warn("CheatManager : no IDisplayCheat on this object or its children.", this);
            }
        }

        protected virtual void Update()
        {
            if (!Input.GetKey(m_FirstKey) || !Input.GetKey(m_SecondKey))
            {
                return;
            }

            foreach (var cheat in m_Cheats.ToArray())
            {
                var keyCheat = cheat.m_Cheat as CheatKeyCodeAttribute;
                if (keyCheat == null || keyCheat.Key == KeyCode.None || !Input.GetKeyDown(keyCheat.Key))
                {
                    continue;
                }

                if (cheat.IsPropertyCheat)
                {
                    // A bool property flips; any other property is set again to its value.
                    var value = cheat.m_Get.Invoke(null, null);
                    RunCheat(cheat, new[] { value is bool ? !(bool)value : value });
                }
                else
                {
                    RunCheat(cheat, cheat.m_ParameterValue);
                }
            }
        }

        public void SetDisplay(IDisplayCheat aDisplay)
        {
            m_Display = aDisplay;
            if (m_Display == null)
            {
                return;
            }

            m_Display.SetCategories(m_Categories);
            m_Display.SetContent(m_Cheats);
            if (IsShown)
            {
                m_Display.ShowContent();
            }
            else
            {
                m_Display.HideContent();
            }
        }

        public void ShowCheats()
        {
            IsShown = true;
            if (Display == null)
            {
                s_Logger.Warn("CheatManager : no IDisplayCheat to show the cheats.", this);
                return;
            }
            m_Display.ShowContent();
        }

        public void HideCheats()
        {
            IsShown = false;
            if (Display != null)
            {
                m_Display.HideContent();
            }
        }

        /// <summary>
        /// Runs a method with aArguments, or sets a property to aArguments[0]. A cheat that throws
        /// is logged as an error and gives false.
        /// </summary>
        public static bool RunCheat(MethodCheat aCheat, object[] aArguments)
        {
            var name = aCheat.m_Cheat.Category + "/" + aCheat.m_Cheat.Title;
            try
            {
                aCheat.m_Set.Invoke(null, aArguments);
                s_Logger.Info("CheatManager : ran " + name + ArgumentsText(aArguments));
                return true;
            }
            catch (Exception e)
            {
                var cause = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                s_Logger.Error("CheatManager : " + name + " failed: " + cause.GetType().Name + ": " + cause.Message);
                return false;
            }
        }

        private static string ArgumentsText(object[] aArguments)
        {
            if (aArguments == null || aArguments.Length == 0)
            {
                return string.Empty;
            }
            return "(" + string.Join(", ", aArguments.Select(a => Convert.ToString(a, CultureInfo.InvariantCulture))) + ")";
        }

        /// <summary>
        /// Reads a typed argument: text for a string, true/false or 1/0 for a bool, an enum value
        /// by name, and numbers with '.' as the decimal separator.
        /// </summary>
        public static bool TryParseArgument(string aText, Type aType, out object aValue)
        {
            aValue = null;
            var text = (aText ?? string.Empty).Trim();
            if (aType == typeof(string))
            {
                aValue = aText ?? string.Empty;
                return true;
            }
            if (aType == typeof(bool))
            {
                bool b;
                if (bool.TryParse(text, out b) || text == "1" || text == "0")
                {
                    aValue = text == "1" || (text != "0" && b);
                    return true;
                }
                return false;
            }
            if (aType.IsEnum)
            {
                object e;
                if (Enum.TryParse(aType, text, true, out e) && Enum.IsDefined(aType, e))
                {
                    aValue = e;
                    return true;
                }
                return false;
            }
            if (!aType.IsPrimitive && aType != typeof(decimal))
            {
                return false;
            }
            try
            {
                aValue = Convert.ChangeType(text, aType, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException)
            {
                return false;
            }
        }

        /// <summary>
        /// The cheats of the assemblies that can use CheatAttribute (this one and those that
        /// reference it), in declaration order.
        /// </summary>
        public static List<MethodCheat> CollectCheats(IEnumerable<Assembly> aAssemblies)
        {
            var cheats = new List<MethodCheat>();
            var own = typeof(CheatAttribute).Assembly;
            var ownName = own.GetName().Name;
            const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

            foreach (var assembly in aAssemblies)
            {
                if (assembly != own && assembly.GetReferencedAssemblies().All(a => a.Name != ownName))
                {
                    continue;
                }

                foreach (var type in LoadableTypes(assembly))
                {
                    foreach (var method in type.GetMethods(flags))
                    {
                        foreach (var cheat in method.GetCustomAttributes<CheatAttribute>(false))
                        {
                            if (method.ContainsGenericParameters)
                            {
                                s_Logger.Warn("CheatManager : " + type.Name + "." + method.Name + " is generic and cannot be a cheat.");
                                continue;
                            }
                            cheats.Add(new MethodCheat { m_Cheat = cheat, m_Set = method, m_ParameterValue = SeedParameters(cheat, method) });
                        }
                    }

                    foreach (var property in type.GetProperties(flags))
                    {
                        foreach (var cheat in property.GetCustomAttributes<CheatAttribute>(false))
                        {
                            var getter = property.GetGetMethod(true);
                            var setter = property.GetSetMethod(true);
                            if (getter == null || setter == null || type.ContainsGenericParameters)
                            {
                                s_Logger.Warn("CheatManager : " + type.Name + "." + property.Name + " needs a static getter and setter to be a cheat.");
                                continue;
                            }
                            cheats.Add(new MethodCheat { m_Cheat = cheat, m_Set = setter, m_Get = getter });
                        }
                    }
                }
            }
            return cheats;
        }

        private static IEnumerable<Type> LoadableTypes(Assembly aAssembly)
        {
            try
            {
                return aAssembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        private static object[] SeedParameters(CheatAttribute aCheat, MethodInfo aMethod)
        {
            var parameters = aMethod.GetParameters();
            var values = new object[parameters.Length];
            var given = aCheat.ParameterValues;
            for (var i = 0; i < parameters.Length; i++)
            {
                var type = parameters[i].ParameterType;
                if (given != null && i < given.Length && given[i] != null)
                {
                    values[i] = ConvertValue(given[i], type, aCheat);
                }
                else if (parameters[i].HasDefaultValue)
                {
                    values[i] = parameters[i].DefaultValue;
                }
            }
            return values;
        }

        private static object ConvertValue(object aValue, Type aType, CheatAttribute aCheat)
        {
            object converted;
            if (aType.IsInstanceOfType(aValue))
            {
                return aValue;
            }
            if (aValue is string && TryParseArgument((string)aValue, aType, out converted))
            {
                return converted;
            }
            try
            {
                return aType.IsEnum ? Enum.ToObject(aType, aValue) : Convert.ChangeType(aValue, aType, CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException || e is ArgumentException)
            {
                s_Logger.Warn("CheatManager : the value " + aValue + " of " + aCheat.Category + "/" + aCheat.Title + " is not a " + aType.Name + ".");
                return null;
            }
        }

        /// <summary>
        /// Categories in the order DisplayOnGui sorts them (List.Sort), each with its cheats by
        /// Order and then by Title, ordinal.
        /// </summary>
        public static List<CategoryCheat> GroupByCategory(List<MethodCheat> aCheats)
        {
            var names = aCheats.Select(c => c.m_Cheat.Category).Distinct().ToList();
            names.Sort();
            return names.Select(n => new CategoryCheat
            {
                m_Name = n,
                m_Cheats = aCheats.Where(c => c.m_Cheat.Category == n)
                    .OrderBy(c => c.m_Cheat.Order)
                    .ThenBy(c => c.m_Cheat.Title, StringComparer.Ordinal)
                    .ToList()
            }).ToList();
        }
    }
}
