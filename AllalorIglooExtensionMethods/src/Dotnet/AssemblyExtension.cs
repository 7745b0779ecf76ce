/*
 * Thin reflection wrappers over Assembly, plus GetLocationInfoExt, which turns an assembly's
 * location into a display string. It checks the global assembly cache first, then labels dynamic
 * assemblies before Location is read. Each expected exception maps to fixed text:
 * NotSupportedException to dynamic, invocation and argument errors to a failure message carrying
 * the exception text, and security or access errors to a permission message. Exception types not
 * listed still propagate.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security;
using UnityEngine;

namespace Allalor.Igloo.ExtensionMethods.Dotnet
{
    public static class AssemblyExtension
    {
        public static Type[] GetTypesExt(this Assembly aAssembly)
        {
            return aAssembly.GetTypes();
        }

        public static Type GetTypeExt(this Assembly aAssembly, string aName, bool aIgnoreCase = false)
        {
            // throwOnError is false, so an unknown name yields null rather than an exception.
            return aAssembly.GetType(aName, false, aIgnoreCase);
        }

        public static IEnumerable<object> GetCustomAttributesExt(this Assembly aAssembly, Type aAttributeType)
        {
            return aAssembly.GetCustomAttributes(aAttributeType, true);
        }
        
        public static IEnumerable<T> GetCustomAttributesExt<T>(this Assembly aAssembly) where T : System.Attribute
        {
            // The cast holds because the runtime returns an array typed to the requested attribute
            // type; inherited attributes are included.
            return (IEnumerable<T>)aAssembly.GetCustomAttributes(typeof(T), true);
        }

        public static string GetLocationInfoExt(this Assembly aAssembly)
        {
            if (aAssembly.GlobalAssemblyCache) return "Global Assembly Cache";

            try
            {
                if (aAssembly is System.Reflection.Emit.AssemblyBuilder) return "Dynamic Assembly";

                // Cooperate with hot-reload asmdefs
                if (aAssembly.GetType().FullName == "System.Reflection.Emit.InternalAssemblyBuilder")
                    return "Dynamic Assembly";

                return aAssembly.Location;
            }
            catch (NotSupportedException)
            {
                return "Dynamic Assembly";
            }
            catch (System.Reflection.TargetInvocationException ex)
            {
                return "Location Detect Failed (" + ex.Message + ")";
            }
            catch (ArgumentException ex)
            {
                return "Location Detect Failed (" + ex.Message + ")";
            }
            catch (SecurityException)
            {
                return "Location Permission Denied";
            }
            catch (System.MethodAccessException)
            {
                return "Location Permission Denied";
            }
        }
        

        public static string GetLocationExt(this Assembly aAssembly)
        {
            return aAssembly.Location;
        }
    }
}
