/*
 * Reflection helpers for invoking methods and reading attributes from any MemberInfo. The
 * attribute getters and the has-attribute checks all go through MemberInfo.GetCustomAttributes,
 * passing on the caller's inherit flag.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Allalor.Igloo.ExtensionMethods.Dotnet
{
    public static class MethodInfoExtension
    {
        public static object InvokeExt(this MethodInfo aMethod, object aObject,
            object[] aArguments)
        {
            // Uses the default binder and the invariant culture for argument conversion; the
            // target object is ignored when the method is static.
            return aMethod.Invoke(aObject, BindingFlags.InvokeMethod,
                (Binder)null, aArguments, CultureInfo.InvariantCulture);
        }

        public static T GetCustomAttributeExt<T>(this MemberInfo aProperty, bool aInherit) where T : System.Attribute
        {
            // FirstOrDefault makes a missing attribute come back as null instead of throwing.
            return ((T[])aProperty.GetCustomAttributesExt(typeof(T), aInherit)).FirstOrDefault();
        }

        public static IEnumerable<T> GetCustomAttributesExt<T>(this MemberInfo aProperty, bool aInherit) where T : System.Attribute
        {
            return (T[])aProperty.GetCustomAttributesExt(typeof(T), aInherit);
        }

        public static object[] GetCustomAttributesExt(this MemberInfo aProperty, Type aAttributeType, bool aInherit)
        {
            return aProperty.GetCustomAttributes(aAttributeType, aInherit);
        }

        public static bool HasCustomAttributeExt<T>(this MemberInfo aProperty, bool aInherit)
        {
            return aProperty.HasCustomAttributeExt(typeof(T), aInherit);
        }

        public static bool HasCustomAttributeExt(this MemberInfo aProperty, Type aAttributeType, bool aInherit)
        {
            // Any() is true once at least one matching attribute exists.
            return aProperty.GetCustomAttributes(aAttributeType, aInherit).Any();
        }
    }
}
