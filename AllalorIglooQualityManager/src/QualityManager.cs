/*
 * Picks a QualitySettings level for the device and keeps it as JSON under the persistent data
 * path. Awake loads the saved level or falls back to m_BaseQuality. StartCalibration either reuses
 * the saved file or instantiates the tester prefab and drives it as a coroutine. The tester
 * receives TrySetQuality to request level changes, and each accepted change updates both Unity's
 * QualitySettings and m_QualityResults, which is what gets saved. After the tester finishes, its
 * results are stored, the file is written and the tester object is destroyed.
 */
using System.Collections;
using System.IO;
using Allalor.Igloo.QualityManager.Data;
using Allalor.Igloo.QualityManager.Logging;
using Allalor.Igloo.QualityManager.QualityTester;
using UnityEngine;

namespace Allalor.Igloo.QualityManager
{
	public class QualityManager : MonoBehaviour
	{
		#region Events

		public event System.Action TestStarted;
		public event System.Action<int, GenerationResults> TestEnded;
		public event System.Action<int> QualityLevelChanged;

		#endregion

		#region Constants

		/// <summary>
		/// {0} is filled with Application.persistentDataPath, giving
		/// &lt;persistentDataPath&gt;/QualityManager/Results.json.
		/// </summary>
		private const string RESULTS_FILE_PATH = "{0}/QualityManager/Results.json";

		#endregion

		#region Fields

		private static readonly Logger<QualityManager> m_Logger = new Logger<QualityManager>();

		[Tooltip("Fps threshold to be met during the tests")]
		public float m_TargetFps = 60F;
		[Tooltip("Duration of each fps calculation test")]
		public float m_TimeForFpsCalculator = 2F;
		[Tooltip("Time after each quality changes during the tests")]
		public float m_TimeAfterQualityChange = .5F;
		[Tooltip("Default quality use by the manager when first testing for it")]
		public int m_BaseQuality;
		[Tooltip("Object to instantiate during the quality settings test")]
		public AbstractQualityTester m_QualityTester;

		/// <summary>
		/// Holds the current level and the last generation results; QualityLevel reads and writes
		/// through it, and it is the object serialized to disk.
		/// </summary>
		private readonly QualityResults m_QualityResults = new QualityResults();
		/// <summary>
		/// Set while a tester instance is running and cleared by DisposeTester; StopCalibration
		/// treats null as nothing to stop.
		/// </summary>
		private IQualityTester m_CurrentTester;

		#endregion

		#region Unity Method

		private void Awake()
		{
			// Only the stored level is filled here; it is not applied to QualitySettings until
			// StartCalibration reuses the saved file.
			if (!LoadCalibrationResults())
			{
				m_QualityResults.m_QualityLevel = m_BaseQuality;
			}
		}

		#endregion

		#region Public Method

		public static string GetResultsFilePath()
		{
			return string.Format(RESULTS_FILE_PATH, Application.persistentDataPath);
		}

		public void StartCalibration(bool aForceRecalibrate = false)
		{
			// A readable results file skips calibration unless aForceRecalibrate is true, and the
			// loaded level is then applied through the QualityLevel setter.
			if (!aForceRecalibrate && LoadCalibrationResults())
			{
				QualityLevel = m_QualityResults.m_QualityLevel;
				m_Logger.Log($"Using last Quality Level {QualityLevelName}, skipping calibration");
				return;
			}

			m_Logger.Log("Starting Quality calibration");
			StartCoroutine(RunQualityTests());
		}

		public void StopCalibration()
		{
			if (m_CurrentTester == null)
			{
				return;
			}

			// Halts the calibration coroutine started on this component; the base level is
			// restored before the tester object is destroyed.
			StopAllCoroutines();
			QualityLevel = m_BaseQuality;
			DisposeTester();

			m_Logger.Log("Quality calibration interrupted.");
		}

		public void SetQuality(int aQuality)
		{
			// The file is saved only when the level was accepted; false means no settle delay is
			// requested.
			if (TrySetQuality(aQuality, false))
			{
				SaveCalibrationResults();
			}
		}

		/// <summary>
		/// Returns true only when the file exists and parses. FromJsonOverwrite writes into the
		/// existing m_QualityResults, so fields absent from the JSON keep their current values.
		/// </summary>
		public bool LoadCalibrationResults()
		{
			string path = GetResultsFilePath();

			if (!File.Exists(path))
			{
				return false;
			}

			try
			{
				string json = File.ReadAllText(path);
				JsonUtility.FromJsonOverwrite(json, m_QualityResults);
			}
			catch (System.Exception exception)
			{
				m_Logger.LogError($"Error while reading Quality Results file '{path}'\n{exception}");
				return false;
			}

			return true;
		}

		public string GetQualityLevelName(int aLevel)
		{
			// An out-of-range index gives null instead of throwing, so QualityLevelName is null
			// for an invalid stored level.
			if (aLevel < 0 || aLevel >= QualitySettings.names.Length)
			{
				return null;
			}

			return QualitySettings.names[aLevel];
		}

		#endregion

		#region Private Methods

		private IEnumerator RunQualityTests()
		{
			if (m_QualityTester == null)
			{
				m_Logger.LogError("Unable to run any tests, no IQualityTester instance set to 'm_QualityTester' field.");
				yield break;
			}

			// The test runs on a fresh copy of the prefab, which DisposeTester destroys
			// afterwards.
			GameObject testerObject = Instantiate(m_QualityTester.gameObject);
			m_CurrentTester = testerObject.GetComponent<IQualityTester>();

			if (m_CurrentTester == null)
			{
				m_Logger.LogError("Unable to run any tests, quality test prefab doesn't contain any component implementing IQualityTester.");
				yield break;
			}

			TestStarted?.Invoke();

			// The steps are awaited in order because Initialize hands the tester TrySetQuality and
			// the measurement duration that EvaluateSettings relies on.
			yield return StartCoroutine(m_CurrentTester.Initialize(TrySetQuality, m_TimeForFpsCalculator));

			yield return StartCoroutine(m_CurrentTester.EvaluateSettings(m_TargetFps, m_BaseQuality));

			// QualityLevel is whatever the tester last applied through TrySetQuality, which is the
			// calibrated result.
			TestEnded?.Invoke(QualityLevel, m_CurrentTester.Results);

			m_QualityResults.m_GenerationResults = m_CurrentTester.Results;
			SaveCalibrationResults();

			m_Logger.Log($"Quality tests complete! Best fit QualitySettings is '{QualityLevelName}'. Content was generated {m_CurrentTester.Results.GenerationCount} times.");

			DisposeTester();
		}

		/// <summary>
		/// Returns true both when the level is already applied and when a valid new level is set;
		/// it returns false only for an index outside QualitySettings.names, e.g. 5 when there are
		/// 4 levels.
		/// </summary>
		private bool TrySetQuality(int aQuality, bool aDelayAfterChange)
		{
			// Asking for the level already applied counts as success without raising QualityLevelChanged.
			if (QualityLevel == aQuality && QualitySettings.GetQualityLevel() == aQuality)
			{
				return true;
			}

			if (aQuality < 0 || aQuality >= QualitySettings.names.Length)
			{
				return false;
			}

			QualityLevel = aQuality;
			QualityLevelChanged?.Invoke(aQuality);
			if (aDelayAfterChange)
			{
				StartCoroutine(WaitForAfterQualityChangeDelay(m_TimeAfterQualityChange));
			}

			// The tester hears of every change made here, including the ones it requested itself
			// and SetQuality calls made during a run.
			m_CurrentTester?.NotifyQualityLevelChanged(aQuality);

			m_Logger.Log($"Quality Settings changed to {QualityLevelName}");
			return true;
		}

		private static IEnumerator WaitForAfterQualityChangeDelay(float aDelay)
		{
			yield return new WaitForSeconds(aDelay);
		}

		private void SaveCalibrationResults()
		{
			string path = GetResultsFilePath();
			string json = JsonUtility.ToJson(m_QualityResults);

			// Creates the QualityManager folder when it is missing, so the first save can write
			// the file.
			System.IO.Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, json);
		}

		private void DisposeTester()
		{
			if (m_CurrentTester != null)
			{
				// Uses the tester's GameObject so the whole instantiated prefab copy is removed,
				// not just the component.
				GameObject testerObject = ((MonoBehaviour) m_CurrentTester).gameObject;

				// In the editor the object is removed at once; in a player, Destroy defers removal
				// to the end of the frame.
				if (Application.isEditor)
				{
					DestroyImmediate(testerObject);
				}
				else
				{
					Destroy(testerObject);
				}

				m_CurrentTester = null;
			}
		}

		#endregion

		#region Properties

		public int QualityLevel
		{
			get => m_QualityResults.m_QualityLevel;
			// Applies the level to Unity before recording it, keeping QualitySettings and the
			// saved results in step; callers must pass a valid index.
			private set
			{
				QualitySettings.SetQualityLevel(value);
				m_QualityResults.m_QualityLevel = value;
			}
		}

		public string QualityLevelName => GetQualityLevelName(QualityLevel);

		#endregion
	}
}
