/*
 * Reads, writes and calls non-public instance members by name through reflection on the object's
 * runtime type.
 */
using System.Reflection;

namespace Allalor.Igloo.ExtensionMethods.Dotnet
{
    public static class ObjectExtension
    {
        /// <summary>
        /// Public and static members are excluded, and private members declared on base classes are
        /// not found, so such names make the lookup return null and the chained call throw.
        /// </summary>
        private const BindingFlags INSTANCE_NON_STATIC = BindingFlags.Instance | BindingFlags.NonPublic;
        
        public static T GetPrivateFieldExt<T>(this object aObj, string aName) => (T)aObj.GetType().GetField(aName, INSTANCE_NON_STATIC).GetValue(aObj);
        public static T GetPrivatePropertyExt<T>(this object aObj, string aName) => (T)aObj.GetType().GetProperty(aName, INSTANCE_NON_STATIC).GetValue(aObj, null);
        public static void SetPrivateFieldExt(this object aObj, string aName, object aValue) => aObj.GetType().GetField(aName, INSTANCE_NON_STATIC).SetValue(aObj, aValue);
        public static void SetPrivatePropertyExt(this object aObj, string aName, object aValue) => aObj.GetType().GetProperty(aName, INSTANCE_NON_STATIC).SetValue(aObj, aValue, null);
        public static T CallPrivateMethodExt<T>(this object aObj, string aName, params object[] aParam) => (T)aObj.GetType().GetMethod(aName, INSTANCE_NON_STATIC).Invoke(aObj, aParam);

    }
}
