/*
 * Keeps the list of unlocked game features, fills it from tutorial and milestone reports and saves
 * and restores it through ISave. A finished tutorial unlocks every feature whose GameFeatureData
 * has unlock type TutorialFinished and a matching or empty tutorial id. A completed milestone
 * unlocks each Feature entry of its unlock list. Loading a game brings the list to the saved state
 * and reports each feature that changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Which game features the player has. A new game gets those unlocked by default (GameState); a
/// feature of unlock type TutorialFinished unlocks when its tutorial finishes, and a feature listed
/// in a milestone's unlocks when that milestone completes. Each change is reported as
/// GAME_FEATURE_UNLOCKED or GAME_FEATURE_LOCKED [EGameFeature].
/// </summary>
public class FeaturesUnlockManager : AbstractManager, ICDReportListener, ISave
{
    /// <summary>
    /// Holds no duplicates, because UnlockFeature adds a feature only when it is absent.
    /// </summary>
    private readonly List<EGameFeature> m_UnlockedFeatures = new List<EGameFeature>();

    public override void Register()
    {
        Manager.FeaturesUnlock = this;
        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, gameObject.name);
    }

    public override IEnumerator Init()
    {
        Manager.Save.Register(this);
        Manager.CDCore.Register(this);

        yield return base.Init();

        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, "FeaturesUnlockManager");
    }

    private void OnDestroy()
    {
        // Skipped when Manager.CDCore is already null, so no unregistration is attempted then.
        if (Manager.CDCore != null)
        {
            Manager.CDCore.Unregister(this);
        }
    }

    public bool IsFeatureUnlocked(EGameFeature aFeature)
    {
        return m_UnlockedFeatures.Contains(aFeature);
    }

    /// <summary>
    /// The last year of the milestone that unlocks the feature, 0 when no milestone does.
    /// </summary>
    public int GetFeatureUnlockYear(EGameFeature aFeature)
    {
        // Returns the first matching milestone in the dictionary's enumeration order. A feature
        // that no milestone unlocks gets 0.
        foreach (TMilestone l_Milestone in TemplateConfig.TemplateMilestones.Values)
        {
            if (l_Milestone.UnlockList.Exists(aUnlock => aUnlock.Type == EMilestoneUnlock.Feature && aUnlock.Feature == aFeature))
            {
                return l_Milestone.YearEnd;
            }
        }
        return 0;
    }

    private void UnlockFeature(EGameFeature aFeature)
    {
        // Only the first unlock is reported; unlocking a feature that is already unlocked does
        // nothing.
        if (!m_UnlockedFeatures.Contains(aFeature))
        {
            m_UnlockedFeatures.Add(aFeature);
            Manager.CDCore.BroadcastReport(CDDispatchId.GAME_FEATURE_UNLOCKED, aFeature);
        }
    }

    public void OnReport(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.TUTORIAL_FINISHED:
                {
                    string l_TutorialId = (string)aCDDispatch.m_Params[0];
                    foreach (EGameFeature l_Feature in Enum.GetValues(typeof(EGameFeature)))
                    {
                        GameFeatureData l_Data = EGameFeatureMap.GetValue(l_Feature);
                        // An empty TutorialId matches any tutorial. For example, a feature with
                        // TutorialId "" unlocks when tutorial "A" or tutorial "B" finishes, while
                        // one with TutorialId "A" unlocks only on "A".
                        if (l_Data != null && l_Data.UnlockType == GameFeatureData.EUnlockType.TutorialFinished
                            && (string.IsNullOrEmpty(l_Data.TutorialId) || l_Data.TutorialId == l_TutorialId))
                        {
                            UnlockFeature(l_Feature);
                        }
                    }
                }
                break;

            case CDDispatchId.MILESTONE_COMPLETE:
                {
                    Milestone l_Milestone = (Milestone)aCDDispatch.m_Params[0];
                    foreach (MilestoneUnlockInfo l_Unlock in l_Milestone.Data.UnlockList)
                    {
                        if (l_Unlock.Type == EMilestoneUnlock.Feature)
                        {
                            UnlockFeature(l_Unlock.Feature);
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Features whose state differs from the loaded game are reported.
    /// </summary>
    public void OnGameStateLoaded(ref GameState aGameState)
    {
        // A null list counts as no features unlocked, so every currently unlocked feature is
        // locked and reported.
        List<EGameFeature> l_Loaded = aGameState.m_UnlockedGameFeatures ?? new List<EGameFeature>();
        foreach (EGameFeature l_Feature in Enum.GetValues(typeof(EGameFeature)))
        {
            bool l_WasUnlocked = m_UnlockedFeatures.Contains(l_Feature);
            bool l_IsUnlocked = l_Loaded.Contains(l_Feature);
            // For example, with Grid unlocked now and a loaded list of only Shop, Shop is unlocked
            // and GAME_FEATURE_UNLOCKED is reported, then Grid is removed and GAME_FEATURE_LOCKED
            // is reported.
            if (l_IsUnlocked && !l_WasUnlocked)
            {
                UnlockFeature(l_Feature);
            }
            else if (!l_IsUnlocked && l_WasUnlocked)
            {
                m_UnlockedFeatures.Remove(l_Feature);
                Manager.CDCore.BroadcastReport(CDDispatchId.GAME_FEATURE_LOCKED, l_Feature);
            }
        }
    }

    public void OnGameStateSaved(ref GameState aGameState)
    {
        // A new list is saved, so later unlocks do not change the list already stored in the game
        // state.
        aGameState.m_UnlockedGameFeatures = new List<EGameFeature>(m_UnlockedFeatures);
    }
}
