/*
 * Adds more content while measured fps stays above the target, so Results.GenerationCount ends as
 * the number of additions made before fps fell to or below the target. It never changes the
 * quality level.
 */
using System.Collections;
using Allalor.Igloo.QualityManager.Logging;
using UnityEngine;

namespace Allalor.Igloo.QualityManager.QualityTester
{
	public class SaturationTester : AbstractQualityTester
	{
#region Method

		protected override IEnumerator OnEvaluateSettings(float aTargetFps, int aStartingQuality)
		{
			float fpsResult = 0;

			do
			{
				yield return StartCoroutine(FpsCalulator(m_TimeForFpsCalculator, fps => fpsResult = fps));

				if (fpsResult > aTargetFps)
				{
					yield return StartCoroutine(GenerateContent(Results));
				}
			}
			while (fpsResult > aTargetFps);
		}

		#endregion
	}
}
