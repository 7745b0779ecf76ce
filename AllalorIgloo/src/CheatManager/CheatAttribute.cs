using System;

namespace Allalor.Igloo.CheatManager
{
    /// <summary>
    /// Marks a static method or a static property (with a getter and a setter) as a cheat. The
    /// CheatManager collects them from the loaded assemblies and the displays show them by
    /// Category, sorted by Order and then by Title. Several attributes on one member list it once
    /// for each of them.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = true)]
    public class CheatAttribute : Attribute
    {
        protected string category;
        protected string title;
        protected bool isValidation;
        protected object[] parameterValues;
        protected int order;

        /// <summary>
        /// Despite its name, cParameterNames holds the default values of the method's parameters,
        /// in order: new object[] { "EQUIPMENT_Gear006", 10 } for AddAnItem(string, int).
        /// </summary>
        public CheatAttribute(string cCategory, string cName, bool cIsValidation = false, object[] cParameterNames = null, int cOrder = 0)
        {
            category = cCategory;
            title = cName;
            isValidation = cIsValidation;
            parameterValues = cParameterNames;
            order = cOrder;
        }

        public CheatAttribute(string cCategory, string cName, object[] cParameterNames)
            : this(cCategory, cName, false, cParameterNames, 0)
        {
        }

        public string Category { get { return category; } }

        public string Title { get { return title; } }

        /// <summary>Marks a validation cheat; the displays show it as any other.</summary>
        public bool IsValidation { get { return isValidation; } }

        /// <summary>The default values of the parameters, or null.</summary>
        public object[] ParameterValues { get { return parameterValues; } }

        public int Order { get { return order; } }
    }

    /// <summary>
    /// A cheat whose number (the parameter of a method, or a float or int property) is chosen on a
    /// slider between MinSlider and MaxSlider, starting at DefaultValue.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = true)]
    public class CheatSliderAttribute : CheatAttribute
    {
        protected float defaultValue;
        protected float minSlider;
        protected float maxSlider;

        public CheatSliderAttribute(string cCategory, string cName, float cDefaultValue, float cMinSlider, float cMaxSlider, int cOrder = 0)
            : base(cCategory, cName, false, null, cOrder)
        {
            defaultValue = cDefaultValue;
            minSlider = cMinSlider;
            maxSlider = cMaxSlider;
        }

        public float DefaultValue { get { return defaultValue; } }

        public float MinSlider { get { return minSlider; } }

        public float MaxSlider { get { return maxSlider; } }
    }
}
