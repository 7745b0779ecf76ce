/*
 * Generates content once during initialization, then steps through quality levels one at a time
 * from the starting level to find the highest level that meets the target fps.
 */
using System.Collections;
using Allalor.Igloo.QualityManager.Logging;
using UnityEngine;

namespace Allalor.Igloo.QualityManager.QualityTester
{
	public class StaticContextTester : AbstractQualityTester
	{
		private static readonly Logger<StaticContextTester> m_Logger = new Logger<StaticContextTester>();

		#region Method

		protected override IEnumerator OnInitialize()
		{
			yield return GenerateContent(Results);
		}

		protected override IEnumerator OnEvaluateSettings(float aTargetFps, int aStartingQuality)
		{
			int qualityDirection = 0;
			int currentQuality   = aStartingQuality;

			// An invalid starting level makes this false at once, so no measurement runs.
			while (ChangeQualityLevel(currentQuality, true))
			{
				float fpsResult = 0;

				yield return StartCoroutine(FpsCalulator(m_TimeForFpsCalculator, fps => fpsResult = fps));

				bool fpsMet = fpsResult >= aTargetFps;

				m_Logger.Log($"Quality test with quality level {currentQuality}: fps = {fpsResult} target = {aTargetFps}");

				// The first measurement fixes the direction: meeting the target climbs upward, and
				// missing it steps downward.
				if (qualityDirection == 0)
				{
					qualityDirection = fpsMet ? +1 : -1;
				}

				if (fpsMet && qualityDirection < 0)
				{
					// if quality was already low this will be a better fit
					break;
				}

				if (!fpsMet && qualityDirection > 0)
				{
					// revert to better fit
					currentQuality -= qualityDirection;
					ChangeQualityLevel(currentQuality, false);
					break;
				}

				// E.g. starting at 2 and meeting the target, level 3 is tried next; if 3 misses,
				// the search reverts to 2 and stops.
				currentQuality += qualityDirection;
				// If the next index is invalid, the search ends at the last level applied; running
				// out below level 0 while still short of the target logs a warning.
				if (!ChangeQualityLevel(currentQuality, true))
				{
					if (fpsMet)
					{
						break;
					}

					if (currentQuality < 0)
					{
						m_Logger.LogWarning("This device can't run the Quality test to the target FPS with the lowest Quality settings.");
						break;
					}
				}
			}
		}

		#endregion
	}
}
