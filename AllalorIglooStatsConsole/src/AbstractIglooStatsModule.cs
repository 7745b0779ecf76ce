using System.Text;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// For each module, you can handle simple or complex stuff.
/// Each module will be stacked up to the console's main canvas.
///
/// The main loop when you use the console :
/// The console will call (depending of the flag updatedEveryFrames)the UpdateInfo method of each module
/// This method is up to the developper : it's here that you can do your cool stuffs.
///
/// At the end of this method, it appends the info of the module in a StrBuilder (one per module).
/// The console then concatenate every strList and write into the Text field.
/// </summary>
namespace Allalor.Igloo.StatsConsole {
	public abstract class AbstractIglooStatsModule : MonoBehaviour {
        /// <summary>
        /// Used with ToColorTagExt to wrap a line in bold colored rich text, which needs
        /// supportRichText on the label.
        /// </summary>
        protected const string COLORED_LINE_START = "<color={0}><b>";
        protected const string COLORED_LINE_END = "</b></color>";

        protected StringBuilder m_InfoStrBuilder = new StringBuilder();

		protected bool m_UpdatedEveryFrames;
		protected Color m_DefaultColor;
		protected string m_ModuleTag;

		/// <summary>
		/// Called by the console before the tag is read, so implementations should set m_ModuleTag
		/// here.
		/// </summary>
		public abstract void Init();
		public virtual string ModuleTag { get { return m_ModuleTag; } }
		public bool UpdatedEveryFrames { get { return m_UpdatedEveryFrames; } }
        public virtual StringBuilder InfoStrBuilder { get { return m_InfoStrBuilder; } }

        public Color DefaultColor {
            get { return m_DefaultColor; }
            set { m_DefaultColor = value; }
        }
		[System.Obsolete("Use UpdateInfoString instead.")]
		public void UpdateInfo() { UpdateInfoString(); }

		public abstract void UpdateInfoString();

		/// <summary>
		/// Called after every snapshot; the default keeps all state.
		/// </summary>
		public virtual void Reset() {
		}

        /// <summary>
        /// May return null, which the reporter treats as nothing to log.
        /// </summary>
        public abstract Dictionary<string, string> GetLoggedInfo();

        public void ComputeColoredLine(StringBuilder aStrBuilder, string aString, Color aColor) {
            aStrBuilder.AppendFormat(COLORED_LINE_START, aColor.ToColorTagExt()).Append(aString).Append(COLORED_LINE_END);
        }
    }
}
