/*
 * Wraps System.Type reflection with fixed binding flags, and adds attribute access. The named
 * property and method lookups search the public and non-public members of one kind, instance or
 * static, and can add case-insensitive matching. The plural versions return every member of that
 * kind. The interface checks resolve through GetInterface by name, and the attribute getters
 * return the arrays from Type.GetCustomAttributes, inheriting by default.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Allalor.Igloo.ExtensionMethods.Dotnet
{
    public static class TypeExtensions
    {
        public static PropertyInfo GetInstancePropertyExt(this Type aType, string aName, bool aIgnoreCase = false)
        {
            // Without DeclaredOnly, inherited public and protected properties are found too, but
            // private ones declared on base classes are not.
            BindingFlags bindingFlags = BindingFlags.Instance
                                        | BindingFlags.NonPublic
                                        | BindingFlags.Public;
            
            // With IgnoreCase, two properties whose names differ only by case both match, and
            // GetProperty throws AmbiguousMatchException.
            if (aIgnoreCase) bindingFlags |= BindingFlags.IgnoreCase;

            return aType.GetProperty(aName, bindingFlags);
        }

        public static PropertyInfo[] GetInstancePropertiesExt(this Type aType)
        {
            return aType.GetProperties(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        }

        public static PropertyInfo GetStaticPropertyExt(this Type aType, string aName, bool aIgnoreCase = false)
        {
            // Static members declared on base classes are not searched, because FlattenHierarchy
            // is not set.
            BindingFlags bindingFlags = BindingFlags.Static
                                        | BindingFlags.NonPublic
                                        | BindingFlags.Public;

            if (aIgnoreCase) bindingFlags |= BindingFlags.IgnoreCase;

            return aType.GetProperty(aName, bindingFlags);
        }
        

        public static PropertyInfo[] GetStaticPropertiesExt(this Type aType)
        {
            return aType.GetProperties(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
        }

        public static MethodInfo GetStaticMethodExt(this Type aType, string aName, bool aIgnoreCase = false)
        {
            BindingFlags bindingFlags = BindingFlags.Static
                                        | BindingFlags.NonPublic
                                        | BindingFlags.Public;
            
            if (aIgnoreCase) bindingFlags |= BindingFlags.IgnoreCase;
            
            // GetMethod by name alone throws AmbiguousMatchException when the method is
            // overloaded; use GetStaticMethodsExt to choose among overloads.
            return aType.GetMethod(aName, bindingFlags);
        }

        public static MethodInfo[] GetStaticMethodsExt(this Type aType)
        {
            return aType.GetMethods(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
        }

        public static MethodInfo GetInstanceMethodExt(this Type aType, string aName, bool aIgnoreCase = false)
        {
            BindingFlags bindingFlags = BindingFlags.Instance
                                        | BindingFlags.NonPublic
                                        | BindingFlags.Public;
            
            if (aIgnoreCase) bindingFlags |= BindingFlags.IgnoreCase;
            
            // The same overload rule as in GetStaticMethodExt applies: more than one method with
            // this name throws.
            return aType.GetMethod(aName, bindingFlags);
        }

        public static MethodInfo[] GetInstanceMethodsExt(this Type aType)
        {
            return aType.GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        }

        public static bool GetIsAbstractExt(this Type aType)
        {
            return aType.IsAbstract;
        }
        
        public static bool GetIsClassExt(this Type aType)
        {
            return aType.IsClass;
        }

        public static Type GetBaseTypeExt(this Type aType)
        {
            return aType.BaseType;
        }

        public static bool GetIsEnumExt(this Type aType)
        {
            return aType.IsEnum;
        }

        public static Assembly GetAssemblyExt(this Type aType)
        {
            return aType.Assembly;
        }

        public static ConstructorInfo GetConstructorExt(this Type aType, Type[] aTypes)
        {
            // Searches public instance constructors whose parameter types match the array exactly,
            // and returns null when none does.
            return aType.GetConstructor(aTypes);
        }

        public static bool IsAssignableFromExt(this Type aType, Type aReference)
        {
            // Direction matters: typeof(Base).IsAssignableFromExt(typeof(Derived)) is true, and
            // the reverse is false.
            return aType.IsAssignableFrom(aReference);
        }

        public static bool IsSubclassOfExt(this Type aSubClass, Type aType)
        {
            // Returns false when both types are the same, and when aType is an interface the class
            // implements.
            return aSubClass.IsSubclassOf(aType);
        }

        public static Type GetInterfaceExt(this Type aType, string aInterfaceTypeName)
        {
            // Generic interfaces must be named in their mangled form, such as IList`1; several
            // interfaces with the same name throw AmbiguousMatchException.
            return aType.GetInterface(aInterfaceTypeName);
        }

        public static IEnumerable<Type> GetInterfacesExt(this Type aType)
        {
            return aType.GetInterfaces();
        }

        public static bool ImplementsExt<T>(this Type aType) where T : class
        {
            return aType.ImplementsExt(typeof(T));
        }

        public static bool ImplementsExt(this Type aType, string aInterfaceTypeName)
        {
            return aType.GetInterfaceExt(aInterfaceTypeName) != null;
        }

        public static bool ImplementsExt(this Type aType, Type aInterfaceType)
        {
            // Only the simple Name is compared, so typeof(IList<int>) looks up IList`1, and a type
            // implementing IList<string> also yields true.
            return aType.GetInterfaceExt(aInterfaceType.Name) != null;
        }

        public static IEnumerable<object> GetCustomAttributesExt(this Type aType, Type aAttributeType, bool aInherit = true)
        {
            return aType.GetCustomAttributes(aAttributeType, aInherit);
        }

        public static FieldInfo[] GetFieldsExt(this Type aType)
        {
            // GetFields() returns public fields only, both instance and static.
            return aType.GetFields();
        }

        public static FieldInfo GetFieldExt(this Type aType, string aName)
        {
            // Public fields only; a non-public name returns null.
            return aType.GetField(aName);
        }

        /// <summary>
        /// Gets all attribute of definded T type defined on this type.
        /// </summary>
        /// <typeparam name="T">The type of attribute to get.</typeparam>
        /// <param name="aType">The type where the attributes are defined.</param>
        /// <returns>Returns an array of the Attributes of T type defined on the type.  If no attributes of this type are available, it returns an empty array.</returns>
        public static IEnumerable<T> GetCustomAttributesExt<T>(this Type aType, bool aInherit = true) where T : System.Attribute
        {
            // The same typed-array cast as in FieldInfoExtension.
            return (T[])aType.GetCustomAttributes(typeof(T), aInherit);
        }
    }
}
