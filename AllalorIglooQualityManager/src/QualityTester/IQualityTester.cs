/*
 * Defines the contract between the manager and a tester. The manager runs Initialize and then
 * EvaluateSettings as coroutines and reads Results, and ChangeQualitySetting is how a tester
 * requests a level.
 */
using System.Collections;
using Allalor.Igloo.QualityManager.Data;

namespace Allalor.Igloo.QualityManager.QualityTester
{
	public delegate bool ChangeQualitySetting(int aQuality, bool aDelayAfterChange);

	public interface IQualityTester
	{
		IEnumerator Initialize(ChangeQualitySetting aChangeQualitySetting, float aTimeForFpsCalculator);
		IEnumerator EvaluateSettings(float aTargetFps, int aStartingQuality);
		void NotifyQualityLevelChanged(int aQualityLevel);

		GenerationResults Results { get; }
	}
}
