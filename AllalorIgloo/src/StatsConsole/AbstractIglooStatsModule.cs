/*
 * Defines the base for stats console modules: each holds a tag, a default color and a
 * StringBuilder that the console appends to its label. Each module also reports key/value pairs
 * for the CSV log through GetLoggedInfo. The console calls Init once when it registers a module,
 * then calls UpdateInfoString each frame only while UpdatedEveryFrames is set.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Allalor.Igloo.StatsConsole
{
	public abstract class AbstractIglooStatsModule : MonoBehaviour
	{
		protected const string COLORED_LINE_START = "<color={0}><b>";
		protected const string COLORED_LINE_END = "</b></color>";

		protected bool m_UpdatedEveryFrames;
		protected Color m_DefaultColor;
		protected string m_ModuleTag;
		protected StringBuilder m_InfoStrBuilder = new StringBuilder();
		public virtual string ModuleTag { get { return m_ModuleTag; } }
		public bool UpdatedEveryFrames { get { return m_UpdatedEveryFrames; } }
		public virtual StringBuilder InfoStrBuilder { get { return m_InfoStrBuilder; } }

		public Color DefaultColor
		{
			get { return m_DefaultColor; }
			set { m_DefaultColor = value; }
		}

		public abstract void Init();

		public abstract void UpdateInfoString();

		[System.Obsolete("Use UpdateInfoString instead.")]
		public void UpdateInfo()
		{
			UpdateInfoString();
		}

		public virtual void Reset()
		{ }

		public abstract Dictionary<string, string> GetLoggedInfo();

		/// <summary>
		/// Wraps aString in rich-text color and bold tags, with the color attribute taken from the
		/// extension on aColor. No line break is added after the closing tag, so callers append
		/// their own.
		/// </summary>
		public void ComputeColoredLine(StringBuilder aStrBuilder, string aString, Color aColor)
		{
			aStrBuilder.AppendFormat(COLORED_LINE_START, aColor.ToColorTagExt())
				.Append(aString)
				.Append(COLORED_LINE_END);
		}
	}
}
