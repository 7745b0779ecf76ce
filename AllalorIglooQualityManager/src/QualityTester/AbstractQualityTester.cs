/*
 * Base component for testers. It implements IQualityTester explicitly and forwards each call to a
 * protected virtual hook that subclasses override. Initialize stores the quality-change callback
 * and measurement duration before OnInitialize runs, so ChangeQualityLevel and
 * m_TimeForFpsCalculator are usable only after that. Every default hook does nothing except
 * GenerateContent, which only increments the count in the shared Results object.
 */
using System;
using System.Collections;
using Allalor.Igloo.QualityManager.Data;
using UnityEngine;

namespace Allalor.Igloo.QualityManager.QualityTester
{
	public abstract class AbstractQualityTester : MonoBehaviour, IQualityTester
	{
		#region Field

		private readonly GenerationResults           m_GenerationResults = new GenerationResults();

		protected float m_TimeForFpsCalculator;
		private   ChangeQualitySetting m_QualitySettingChanger;

		#endregion

		#region Statis Methods

		/// <summary>
		/// Counts frames over real time, unaffected by timeScale, and reports the rounded rate;
		/// e.g. 118 frames in 2.0 s gives 59.
		/// </summary>
		protected static IEnumerator FpsCalulator(float aTimeToCheck, Action<float> aResultCallback)
		{
			int   frame = Time.frameCount;
			float time  = Time.realtimeSinceStartup;

			yield return new WaitForSecondsRealtime(aTimeToCheck);

			frame = Time.frameCount     - frame;
			time  = Time.realtimeSinceStartup - time;

			float fps = frame / time;
			aResultCallback(Mathf.Round(fps));
		}

		#endregion

		#region IQualityTester Implementation

		IEnumerator IQualityTester.Initialize(ChangeQualitySetting aChangeQualitySetting, float aTimeForFpsCalculator)
		{
			m_QualitySettingChanger = aChangeQualitySetting;
			m_TimeForFpsCalculator = aTimeForFpsCalculator;

			// Yielding the hook's enumerator runs it as a nested step, so Initialize completes
			// only after the hook does.
			yield return OnInitialize();
		}

		IEnumerator IQualityTester.EvaluateSettings(float aTargetFps, int aStartingQuality)
		{
			yield return OnEvaluateSettings(aTargetFps, aStartingQuality);
		}

		void IQualityTester.NotifyQualityLevelChanged(int aQualityLevel)
		{
			OnQualityLevelChange(aQualityLevel);
		}

		#endregion

		#region Method

		protected bool ChangeQualityLevel(int aQuality, bool aDelayAfterChange)
		{
			// Invokes the delegate stored by Initialize, so it needs Initialize to have run first.
			return m_QualitySettingChanger(aQuality, aDelayAfterChange);
		}

		protected virtual IEnumerator OnInitialize()
		{
			yield break;
		}

		protected virtual IEnumerator GenerateContent(GenerationResults aResults)
		{
			aResults.GenerationCount++;
			yield break;
		}

		protected virtual IEnumerator OnEvaluateSettings(float aTargetFps, int aStartingQuality)
		{
			yield break;
		}

		protected virtual void OnQualityLevelChange(int aQualityLevel)
		{
		}

		#endregion

		#region Properties

		public GenerationResults Results => m_GenerationResults;

		#endregion
	}
}
