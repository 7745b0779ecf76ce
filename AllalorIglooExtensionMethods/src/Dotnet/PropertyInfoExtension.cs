/*
 * Property reflection helpers; both accessor getters return only public accessors, so they give
 * null when the accessor is non-public or absent.
 */
using System.Reflection;

namespace Allalor.Igloo.ExtensionMethods.Dotnet
{
    public static class PropertyInfoExtension
    {
        public static void SetValueExt(this PropertyInfo aProperty, object aObject, object aValue, object[] aIndex)
        {
            // Pass a null index for ordinary properties; values are converted with the invariant
            // culture.
            aProperty.SetValue(aObject, aValue, BindingFlags.SetProperty, null, aIndex, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static MethodInfo GetGetMethodExt(this PropertyInfo aProperty)
        {
            return aProperty.GetGetMethod(false);
        }

        public static MethodInfo GetSetMethodExt(this PropertyInfo aProperty)
        {
            return aProperty.GetSetMethod();
        }
    }
}
