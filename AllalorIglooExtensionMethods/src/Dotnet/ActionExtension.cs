/*
 * Wraps delegate invocation in null checks so a caller can fire an optional callback without
 * testing it first. Each SafeInvokeExt overload, from zero to four arguments, tests the delegate
 * with OtherExtension.IsNullExt, a plain reference comparison. The returned bool reports whether
 * the call was made, and exceptions thrown by the delegate still propagate to the caller.
 * TrySafeInvokeExt adds an exception guard on top of the parameterless overload.
 */
using System;

namespace Allalor.Igloo.ExtensionMethods.Dotnet
{
    public static class ActionExtension
    {
        public static bool SafeInvokeExt(this Action aTarget)
        {
            if (OtherExtension.IsNullExt(aTarget)) return false;
            aTarget.Invoke();
            return true;
        }

        public static bool SafeInvokeExt<T1>(this Action<T1> aTarget, T1 aParamA)
        {
            if (OtherExtension.IsNullExt(aTarget)) return false;
            aTarget.Invoke(aParamA);
            return true;
        }

        public static bool SafeInvokeExt<T1, T2>(this Action<T1, T2> aTarget, T1 aParamA, T2 aParamB)
        {
            if (OtherExtension.IsNullExt(aTarget)) return false;
            aTarget.Invoke(aParamA, aParamB);
            return true;
        }
        
        public static bool SafeInvokeExt<T1, T2, T3>(this Action<T1, T2, T3> aTarget, T1 aParamA, T2 aParamB, T3 aParamC)
        {
            if (OtherExtension.IsNullExt(aTarget)) return false;
            aTarget.Invoke(aParamA, aParamB, aParamC);
            return true;
        }
        
        public static bool SafeInvokeExt<T1, T2, T3, T4>(this Action<T1, T2, T3, T4> aTarget, T1 aParamA, T2 aParamB, T3 aParamC, T4 aParamD)
        {
            if (OtherExtension.IsNullExt(aTarget)) return false;
            aTarget.Invoke(aParamA, aParamB, aParamC, aParamD);
            return true;
        }




        public static bool TrySafeInvokeExt(this Action aTarget)
        {
            // Any exception the delegate throws is caught here and reported as false.
            try { aTarget.SafeInvokeExt(); } catch (Exception) { return false; }
            return true;
        }
    }
}
