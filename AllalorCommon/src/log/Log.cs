namespace allalor.common.log
{
    using System;

    /// <summary>
    /// Library logger: String.Format-style messages written through the Unity console.
    /// </summary>
    public static class Log
    {
        public static void Trace(string aFormat, params object[] aArgs)
        {
            UnityEngine.Debug.Log(Format(aFormat, aArgs));
        }

        public static void Debug(string aFormat, params object[] aArgs)
        {
            UnityEngine.Debug.Log(Format(aFormat, aArgs));
        }

        public static void Info(string aFormat, params object[] aArgs)
        {
            UnityEngine.Debug.Log(Format(aFormat, aArgs));
        }

        public static void Warning(string aFormat, params object[] aArgs)
        {
            UnityEngine.Debug.LogWarning(Format(aFormat, aArgs));
        }

        public static void Error(string aFormat, params object[] aArgs)
        {
            UnityEngine.Debug.LogError(Format(aFormat, aArgs));
        }

        /// <summary>
        /// A message without arguments is written as it is, so braces in it need no escaping.
        /// </summary>
        private static string Format(string aFormat, object[] aArgs)
        {
            return aArgs == null || aArgs.Length == 0 ? aFormat : String.Format(aFormat, aArgs);
        }
    }
}
