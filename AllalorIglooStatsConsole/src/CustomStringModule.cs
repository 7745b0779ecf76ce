/*
 * Shows one labeled line of text in the stats console, either fixed or fetched from a callback.
 * With m_UpdateInfoFunc set, UpdateInfoString rebuilds the line once per refresh period. Without
 * it, InitStringBuilder builds the line once from m_CustomString, and SetInfoString or the
 * IsDisplayed setter rebuild it. InfoStrBuilder hides the line by handing out an empty builder,
 * and GetLoggedInfo gives one tag-to-value entry while logging is on.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

namespace Allalor.Igloo.StatsConsole
{
    public class CustomStringModule : AbstractIglooStatsModule
    {
        [Serializable]
        public class CustomStringParam
        {
            public string m_ModuleTag;

            public StatsModuleComponent m_LogViewSettings = new StatsModuleComponent();

            [HideInInspector]
            public float m_RefreshTime = 0.5f;

            public Color m_FontColor = Color.black;

            public string m_CustomString;
            /// <summary>
            /// When set, the module runs in callback mode. The callback is called once per refresh
            /// period and again for each logged snapshot.
            /// </summary>
            public Func<string> m_UpdateInfoFunc;
        }

        public CustomStringParam m_CustomStringParam;

        public bool IsLogged
        {
            get { return m_CustomStringParam.m_LogViewSettings.m_LogToFile; }
            set { m_CustomStringParam.m_LogViewSettings.m_LogToFile = value; }
        }

        public bool IsDisplayed
        {
            get
            {
                return m_CustomStringParam.m_LogViewSettings.m_ShowInfo;
            }
            // Setting this rebuilds the fixed line of a fixed-text module from the stored text.
            set
            {
                m_CustomStringParam.m_LogViewSettings.m_ShowInfo = value;
                InitStringBuilder();
            }

        }

        private float m_TimeCounter;


        /// <summary>
        /// Falls back to the tag in m_CustomStringParam when none is set yet and caches it, so a
        /// module set up only through its param still gets a label.
        /// </summary>
        public override string ModuleTag
        {
            get
            {
                if (string.IsNullOrEmpty(m_ModuleTag)
                    && m_CustomStringParam != null)
                {
                    m_ModuleTag = m_CustomStringParam.m_ModuleTag;
                }

                return m_ModuleTag;
            }
        }

        private readonly StringBuilder m_EmptyStr = new StringBuilder();
        /// <summary>
        /// Returns a shared empty builder while hidden instead of clearing m_InfoStrBuilder. The
        /// last built line is kept and shows again as soon as IsDisplayed turns true.
        /// </summary>
        public override StringBuilder InfoStrBuilder
        {
            get
            {
                if (!IsDisplayed)
                {
                    return m_EmptyStr;
                }

                return m_InfoStrBuilder;
            }
        }

        public void Init(CustomStringParam aParam)
        {
            m_ModuleTag = aParam.m_ModuleTag;
            m_CustomStringParam = aParam;
            m_UpdatedEveryFrames = m_CustomStringParam.m_UpdateInfoFunc != null;
            m_DefaultColor = m_CustomStringParam.m_FontColor;

            InitStringBuilder();
        }

        /// <summary>
        /// Makes the same mode choice as Init(param) but uses the param already assigned; with
        /// m_CustomStringParam null it throws a NullReferenceException.
        /// </summary>
        public override void Init()
        {
            m_UpdatedEveryFrames = m_CustomStringParam.m_UpdateInfoFunc != null;
            m_DefaultColor = m_CustomStringParam.m_FontColor;
            InitStringBuilder();
        }

        private void InitStringBuilder()
        {
            // Only fixed-text modules get their line here. In callback mode the line stays as it
            // was until UpdateInfoString first reaches the refresh time.
            if (!m_UpdatedEveryFrames)
            {
                m_InfoStrBuilder.Length = 0;
                m_InfoStrBuilder
                    .AppendFormat(COLORED_LINE_START, m_DefaultColor.ToColorTagExt())
                    .Append(ModuleTag)
                    .Append(" : ")
                    .Append(m_CustomStringParam.m_CustomString)
                    .AppendLine(COLORED_LINE_END);
            }
        }

        public override void UpdateInfoString()
        {
            if (m_CustomStringParam.m_UpdateInfoFunc != null)
            {
                // Accumulates unscaled time, so the callback runs roughly once per m_RefreshTime
                // seconds (0.5 s by default) whatever the time scale. The first build comes one
                // period after start.
                if (m_TimeCounter < m_CustomStringParam.m_RefreshTime)
                {
                    m_TimeCounter += Time.unscaledDeltaTime;
                    return;
                }

                m_InfoStrBuilder.Length = 0;
                m_InfoStrBuilder
                    .AppendFormat(COLORED_LINE_START, m_DefaultColor.ToColorTagExt())
                    .Append(ModuleTag)
                    .Append(" : ")
                    .Append(m_CustomStringParam.m_UpdateInfoFunc())
                    .AppendLine(COLORED_LINE_END);

                m_TimeCounter = 0.0f;
            }
        }

        public override Dictionary<string, string> GetLoggedInfo()
        {
            if (IsLogged)
            {
                // Callback mode logs a fresh call of the callback, so the logged value may differ
                // from the displayed one; fixed mode logs m_CustomString.
                var lLogDic = new Dictionary<string, string>();

                if (m_CustomStringParam.m_UpdateInfoFunc != null)
                    lLogDic.Add(ModuleTag, m_CustomStringParam.m_UpdateInfoFunc());
                else
                    lLogDic.Add(ModuleTag, m_CustomStringParam.m_CustomString);

                return lLogDic;
            }

            return null;
        }


        public void SetInfoString(StringBuilder aOutput)
        {
            SetInfoString(aOutput, m_DefaultColor);
        }

        public void SetInfoString(string aOutput)
        {
            SetInfoString(new StringBuilder(aOutput), m_DefaultColor);
        }

        public void SetInfoString(string aOutput, Color aStringColor)
        {
            SetInfoString(new StringBuilder(aOutput), aStringColor);
        }

        /// <summary>
        /// Stores the plain text in m_CustomString so later rebuilds and logs use it, but the color
        /// applies only to this build. A rebuild through InitStringBuilder returns to
        /// m_DefaultColor, and in callback mode the next refresh replaces this line.
        /// </summary>
        public void SetInfoString(StringBuilder aOutput, Color aStringColor)
        {
            m_CustomStringParam.m_CustomString = aOutput.ToString();
            m_InfoStrBuilder.Length = 0;
            m_InfoStrBuilder
                .AppendFormat(COLORED_LINE_START, aStringColor.ToColorTagExt())
                .Append(ModuleTag)
                .Append(" : ")
                .Append(aOutput)
                .AppendLine(COLORED_LINE_END);
        }
    }
}
