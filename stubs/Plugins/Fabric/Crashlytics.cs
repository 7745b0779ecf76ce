// Stand-in for Fabric Crashlytics (Fabric.Crashlytics, the crash-report plug-in; not rebuilt
// here): reports are not sent anywhere; each is recorded in Reports and logged.
using System.Collections.Generic;
using UnityEngine;

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        /// <summary>Every custom exception recorded, as "name: reason".</summary>
        public static readonly List<string> Reports = new List<string>();

        public static void RecordCustomException(string aName, string aReason, string aStackTrace)
        {
            Reports.Add(aName + ": " + aReason);
            Debug.LogWarning("[Crashlytics] " + aName + ": " + aReason + "\n" + aStackTrace);
        }
    }
}
