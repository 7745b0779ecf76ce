/*
 * Chosen quality index plus generation results, saved as the JSON results file.
 */
using System;

namespace Allalor.Igloo.QualityManager.Data
{
	[Serializable]
	public class QualityResults
	{
		public int                m_QualityLevel;
		public GenerationResults m_GenerationResults;
	}
}
