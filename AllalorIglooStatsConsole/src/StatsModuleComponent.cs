/*
 * Holds a display flag and a file-logging flag for one stat line. NeedTocompute tells a module to
 * measure that stat when either flag is set.
 */
using System;
using UnityEngine;

namespace Allalor.Igloo.StatsConsole
{
    [Serializable]
    public class StatsModuleComponent
    {
        [Tooltip("Whether this info needs to be displayed by the stats console UI")]
        public bool m_ShowInfo = true;

        [Tooltip("Wether this info needs to be logged in a file while taking a snapshot")]
        public bool m_LogToFile = false;

        public bool NeedTocompute()
        {
            return m_ShowInfo || m_LogToFile;
        }
    }
}
