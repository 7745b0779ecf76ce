/*
 * Tracks the player's alpha level, which runs from Alpha01 to Alpha03, and the sector layout to
 * save, and shows or hides the scene's AlphaController on command. Init registers it with the save
 * system and the dispatcher. An ALPHA_UPGRADE command advances the level, clears the cached
 * sectors and is then rebroadcast as a report that AchievementManager turns into an unlock. Saving
 * writes cached sectors or asks the controller for fresh ones, and loading restores level and
 * sectors and rebuilds the controller if one exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Allalor.Igloo.ExtensionMethods.Dotnet;
using Allalor.Igloo.CheatManager;
using Allalor.Igloo.AssetBundleUtil;

public class AlphaManager : AbstractManager, ISave, ICDCommandListener, ICDReportListener
{
	const EAlphaLevel MAX_LEVEL = EAlphaLevel.Alpha03;
	[Header("Cheat config")]
	public string[] AlphaSceneNames;

	EAlphaLevel m_CurrentAlphaLevel = EAlphaLevel.Alpha01;

	public EAlphaLevel CurrentAlphaLevel
	{
		get
		{
			return m_CurrentAlphaLevel;
		}
		set
		{
			m_CurrentAlphaLevel = value;
		}
	}

	public enum EAlphaLevel
	{
		Alpha01,
		Alpha02,
		Alpha03
	}

	/// <summary>
	/// Held weakly, so the manager does not keep the controller reachable; the getter answers null
	/// once the target is gone.
	/// </summary>
	System.WeakReference m_AlphaController;

	public AlphaController AlphaController
	{
		get
		{
			if (m_AlphaController != null && m_AlphaController.IsAlive)
			{
				return m_AlphaController.Target as AlphaController;
			}
			return null;
		}
		set
		{
			if (value != null)
			{
				m_AlphaController = new System.WeakReference(value);
			}
			else
			{
				m_AlphaController = null;
			}
		}
	}

	/// <summary>
	/// Null means no cached layout, so the next save asks the controller.
	/// </summary>
	List<AlphaSector> m_SavedSectors = null;

	public List<AlphaSector> SavedSectors
	{
		get
		{
			return m_SavedSectors;
		}
		set
		{
			m_SavedSectors = value;
		}
	}

	public override void Register()
	{
		Manager.AlphaManager = this;

		Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, "AlphaManager");
	}

	public override IEnumerator Init()
	{
		Manager.Save.Register(this);

		RegisterListener();

		yield return base.Init();

		Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, "AlphaManager");
	}

	private void OnDestroy()
	{
		if (Manager.CDCore.IsNotNullExt())
		{
			UnregisterListener();
		}
	}

	private void RegisterListener()
	{
		Manager.CDCore.Register(this as ICDCommandListener);
		Manager.CDCore.Register(this as ICDReportListener);
	}

	private void UnregisterListener()
	{
		Manager.CDCore.Unregister(this as ICDCommandListener);
		Manager.CDCore.Unregister(this as ICDReportListener);
	}

	public void OnCommand(CDDispatch aDispatch)
	{
		switch (aDispatch.m_DispatchID)
		{
			case CDDispatchId.ALPHA_SHOW:
				SetAlphaActive(true);
				break;
			case CDDispatchId.ALPHA_HIDE:
				SetAlphaActive(false);
				break;

			case CDDispatchId.ALPHA_UPGRADE:
				OnAlphaUpgrade();
				// The report is sent even at the top level, when OnAlphaUpgrade changes nothing,
				// so listeners still see the upgrade.
				Manager.CDCore.BroadcastReport(CDDispatchId.ALPHA_UPGRADE, aDispatch.m_Params);
				break;
		}
	}

	void OnAlphaUpgrade()
	{
		// Example: Alpha01 becomes Alpha02 and the old sectors are discarded. At Alpha03 nothing
		// changes, no sound plays and the saved sectors are kept.
		if (m_CurrentAlphaLevel != EAlphaLevel.Alpha03)
		{
			Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND, SoundStringHolder.STINGER_ALPHA_EVOLUCTION);
			CurrentAlphaLevel = m_CurrentAlphaLevel + 1;
			m_SavedSectors = null;
			Manager.Save.ResetAlphaSectors();
		}
	}

	public void OnReport(CDDispatch aDispatch)
	{
		switch (aDispatch.m_DispatchID)
		{
		}
	}

	private void SetAlphaActive(bool visible)
	{
		AlphaController controller = AlphaController;
		if (controller != null)
		{
			controller.gameObject.SetActive(visible);
		}
	}

	public void OnGameStateSaved(ref GameState aGameState)
	{
		// Cached sectors win; the controller is asked only when nothing is cached, and with
		// neither the state gets null sectors.
		if (m_SavedSectors == null && AlphaController != null)
		{
			m_SavedSectors = AlphaController.GetSectorsForSave();
		}
		aGameState.m_AlphaSectors = m_SavedSectors;
		aGameState.m_AlphaLevel = (int)m_CurrentAlphaLevel;
	}

	public void OnGameStateLoaded(ref GameState aGameState)
	{
		// Sectors are restored only when the save system reports alpha data as saved; otherwise
		// Build receives null.
		m_SavedSectors = !Manager.Save.IsAlphaSaved() ? null : aGameState.m_AlphaSectors;
		m_CurrentAlphaLevel = (EAlphaLevel)aGameState.m_AlphaLevel;
		if (AlphaController != null)
		{
			AlphaController.Build(m_SavedSectors);
		}
	}

	#region Cheats
	[Cheat("Alpha", "Set Alpha Level")]
	public static void SetAlphaLevelCheat(int aLevel)
	{
		// Input is 1-based and clamped: 5 becomes 4, then 2 (Alpha03); 0 becomes -1, then 0
		// (Alpha01). AlphaSceneNames needs one scene per level, indexed by level.
		aLevel -= 1;
		aLevel = Mathf.Clamp(aLevel, 0, 2);

		if (Manager.AlphaManager != null && aLevel != (int)Manager.AlphaManager.CurrentAlphaLevel)
		{
			Manager.AlphaManager.CurrentAlphaLevel = (EAlphaLevel)aLevel;
			Manager.Resource.UnloadPreviousScene();
			Manager.AlphaManager.SavedSectors = null;
			AssetBundleAndSceneName bundleAndScene = new AssetBundleAndSceneName { bundleName = null, sceneName = Manager.AlphaManager.AlphaSceneNames[aLevel] };
			Manager.Resource.UnloadPreviousScene();
			Manager.AlphaManager.StartCoroutine(Manager.Resource.LoadSceneAsync(bundleAndScene, true));
		}
	}

	#endregion
}
