/*
 * Attribute queries on FieldInfo that go through FieldInfo.GetCustomAttributes. For FieldInfo
 * receivers these overloads are chosen over the MemberInfo ones in MethodInfoExtension because
 * their receiver type is more specific.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Allalor.Igloo.ExtensionMethods.Dotnet;

namespace Allalor.Igloo.ExtensionMethods.Dotnet
{
    public static class FieldInfoExtension
    {
        public static T GetCustomAttributeExt<T>(this FieldInfo aFieldInfo, bool aInherit) where T : System.Attribute
        {
            // The T[] cast relies on the runtime returning an array typed to the requested
            // attribute; when several are applied, the first element is returned.
            T[] attributes = (T[])aFieldInfo.GetCustomAttributesExt(typeof(T), aInherit);
            if (attributes.Length != 0) return attributes[0];
            return null;
            
        }

        public static IEnumerable<T> GetCustomAttributesExt<T>(this FieldInfo aFieldInfo, bool aInherit) where T : System.Attribute
        {
            return (T[])aFieldInfo.GetCustomAttributesExt(typeof(T), aInherit);
        }

        public static object[] GetCustomAttributesExt(this FieldInfo aFieldInfo, Type aAttributeType, bool aInherit)
        {
            return aFieldInfo.GetCustomAttributes(aAttributeType, aInherit);
        }
        public static bool HasCustomAttributeExt<T>(this FieldInfo aFieldInfo, bool aInherit)
        {
            return aFieldInfo.HasCustomAttributeExt(typeof(T), aInherit);
        }

        public static bool HasCustomAttributeExt(this FieldInfo aFieldInfo, Type aAttributeType, bool aInherit)
        {
            // MoveNext on a fresh enumerator is true exactly when at least one attribute was
            // found.
            return aFieldInfo.GetCustomAttributes(aAttributeType, aInherit).GetEnumerator().MoveNext();
        }
    }
}
