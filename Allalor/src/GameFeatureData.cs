using System;
using UnityEngine;

/// <summary>
/// How a game feature becomes available (EGameFeatureMap): from the start, when a tutorial
/// finishes, or when a milestone listing it completes.
/// </summary>
[Serializable]
public class GameFeatureData
{
    public enum EUnlockType
    {
        Milestone,
        TutorialFinished
    }

    [SerializeField]
    private bool m_UnlockedByDefault;

    [SerializeField]
    private EUnlockType m_UnlockType;

    /// <summary>
    /// For TutorialFinished: the tutorial whose end unlocks the feature (any tutorial when empty).
    /// </summary>
    [SerializeField]
    private string m_TutorialId;

    public bool UnlockedByDefault
    {
        get { return m_UnlockedByDefault; }
    }

    public EUnlockType UnlockType
    {
        get { return m_UnlockType; }
    }

    public string TutorialId
    {
        get { return m_TutorialId; }
    }
}
