/*
 * Runs tutorials one at a time. It starts a tutorial from its template, plays the steps in order
 * as each step reports completion, records the ids of finished tutorials, and chains into the next
 * tutorial the finished one names. A step advances only when a TUTORIAL_STEP_FINISHED report names
 * the current step. A false return from PlayCurrentTutorialStep means the steps are used up and
 * triggers FinishTutorial. The manager also keeps a dictionary of named TutorialElement objects
 * that scene components add and remove. It saves and restores the current tutorial and completed
 * ids through the game-state hooks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Allalor.Igloo.ExtensionMethods.Dotnet;
using Allalor.Igloo.CheatManager;


public class TutorialManager : AbstractManager, ICDCommandListener, ICDReportListener, ISave
{
    /// <summary>
    /// Enables of disables in game tutorial
    /// </summary>
    [SerializeField]
    bool m_EnableTutorials;
    public bool IsTutorialEnabled
    {
        get { return m_EnableTutorials; }
        set { m_EnableTutorials = value; }
    }

    /// <summary>
    /// Enables or disables tutorial auto play. When enabled, taps on control elements will be played automatically.
    /// </summary>
    [SerializeField]
    bool m_EnableAutoPlay;
    public bool EnableAutoPlay
    {
        get { return m_EnableAutoPlay; }
        set { m_EnableAutoPlay = value; }
    }

    /// <summary>
    /// Autoplay needs slowdown time so elements are visible etc
    /// </summary>
    [SerializeField, Range(0.5f, 10)]
    float m_AutoPlaySpeed = 1.0f;
    /// <summary>
    /// StartAutoPlay applies this to Time.timeScale, so a value of 2 runs the game twice as fast.
    /// StopAutoPlay puts the scale back to 1.
    /// </summary>
    public float AutoPlaySpeed
    {
        get { return m_AutoPlaySpeed; }
        set { m_AutoPlaySpeed = value; }
    }

    /// <summary>
    /// When autoplay is enabled does tutorial step for element which it actually shouldn't click at all
    /// </summary>
    bool m_AutoPlaying = false;
    public bool IsAutoPlaying
    {
        get { return m_AutoPlaying; }
    }
    
    /// <summary>
    /// Completed tutorial ids
    /// </summary>
    [SerializeField, Header("Visible to help debug")]
    List<string> m_CompletedTutorials = new List<string>();

    public int CompletedTutorialsCount
    {
        get { return m_CompletedTutorials.Count; }
    }

    /// <summary>
    /// Matches by template id string. An id is added by FinishTutorial and carried through saves.
    /// </summary>
    public bool IsTutorialCompleted(TTutorial aTutorial)
    {
        return m_CompletedTutorials.Contains(aTutorial.Id);
    }

    /// <summary>
    /// Null when no tutorial is active or loaded. StartTutorial and loading a save set it;
    /// FinishTutorial and Reset clear it.
    /// </summary>
    public Tutorial m_CurrentTutorial;

    /// <summary>
    /// While true, tutorial is playing
    /// </summary>
    bool m_IsTutorialPlaying = false;
    public bool IsTutorialPlaying
    {
        get { return m_IsTutorialPlaying; }
    }

    /// <summary>
    /// Keeps all named ui elements ids and their references
    /// </summary>
    Dictionary<string, TutorialElement> m_Elements = new Dictionary<string, TutorialElement>();

    public override void Register()
    {
        // Publishes this instance as Manager.Tutorial before announcing registration, so anything
        // reacting to MANAGER_REGISTER_ENDED can already reach it.
        Manager.Tutorial = this;
        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, gameObject.name);
    }

    public override IEnumerator Init()
    {
        // Save registration and dispatch listeners are set up before base initialization.
        // Readiness is reported only after base initialization completes.
        Manager.Save.Register(this);
        RegisterListener();

        yield return base.Init();

        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, "TutorialManager");
    }

    void OnDestroy()
    {
        // CDCore may already be gone during teardown, in which case unregistering is skipped.
        if (Manager.CDCore.IsNotNullExt())
        {
            UnregisterListener();
        }
    }

    void RegisterListener()
    {
        // The casts pick the command and report overloads, so this object is registered on both
        // channels.
        Manager.CDCore.Register((ICDCommandListener)this);
        Manager.CDCore.Register((ICDReportListener)this);
    }

    void UnregisterListener()
    {
        Manager.CDCore.Unregister((ICDCommandListener)this);
        Manager.CDCore.Unregister((ICDReportListener)this);
    }

    public void RegisterUiElement(string aId, TutorialElement aItem)
    {
        // An empty id is ignored. A duplicate id keeps the first element and raises no report.
        if (aId == string.Empty)
            return;

        if (!m_Elements.ContainsKey(aId))
        {
            m_Elements.Add(aId, aItem);
            // Steps waiting for an element, such as TutorialUiHelpStep, react to this report.
            Manager.CDCore.BroadcastReport(CDDispatchId.TUTORIAL_ELEMENT_ADDED, aId, aItem);
        }
    }

    public TutorialElement GetTutorialElement(string aId)
    {
        // Returns null for an unknown id instead of throwing.
        if (m_Elements.ContainsKey(aId))
            return m_Elements[aId];
        else
            return null;
    }

    public void UnregisterUiElement(string aId)
    {
        if (m_Elements.ContainsKey(aId))
        {
            TutorialElement value = m_Elements[aId];
            m_Elements.Remove(aId);

            // The removal report is skipped when CDCore is gone, as during teardown.
            if (Manager.CDCore != null)
            {
                Manager.CDCore.BroadcastReport(CDDispatchId.TUTORIAL_ELEMENT_REMOVED, aId, value);
            }
        }
    }

    void Reset()
    {
        m_CurrentTutorial = null;        
    }   

    /// <summary>
    /// Returns false when the index has passed the last step, which both callers treat as the
    /// tutorial's end. Setup runs at once. Execute and its listener registration wait StartDelay
    /// seconds when it is positive; for example, a StartDelay of 1.5 runs the step through a
    /// coroutine on this manager 1.5 seconds later.
    /// </summary>
    bool PlayCurrentTutorialStep()
    {
        if (m_CurrentTutorial.CurrentStep == null)
        {
            return false;
        }

        Debug.Log("Executing tutorial step " + m_CurrentTutorial.CurrentStep.GetType());

        float startDelay = m_CurrentTutorial.CurrentStep.BaseData.StartDelay;

        m_CurrentTutorial.CurrentStep.Setup();

        if(startDelay <= 0f)
        {
            m_CurrentTutorial.ExecuteCurrentStep();
        }
        else
        {
            StartCoroutine(m_CurrentTutorial.ExecuteCurrentStepDelayed(startDelay));
        }

        return true;
    }

    /// <summary>
    /// Checks if a tutorial can be started
    /// </summary>
    public bool CanStartTutorial()
    {      
        // Evaluated as (enabled && current tutorial has data) || no tutorial completed yet. So
        // while the completed list is empty, this returns true even when tutorials are disabled.
        return  IsTutorialEnabled && (m_CurrentTutorial != null && m_CurrentTutorial.Data != null) || !FirstTutorialCompleted();
    }

    bool FirstTutorialCompleted()
    {
        // Any completed id counts, not only the id of the configured first tutorial.
        return m_CompletedTutorials.Count != 0;
    }

    /// <summary>
    /// With no completed tutorials, this starts the globally configured first tutorial. Otherwise
    /// it looks up the template of the tutorial restored from the save and starts that template,
    /// which replaces m_CurrentTutorial with a tutorial created from it.
    /// </summary>
    void ContinueSavedTutorial()
    {

        TTutorial templateTutorial;

        if (FirstTutorialCompleted())
        {
            if (m_CurrentTutorial == null || m_CurrentTutorial.Data == null || m_CurrentTutorial.Data.TemplateId == null)
            {
                Debug.Log("TutorialManager [StartCurrentTutorial]: Cannot start current tutorial... m_CurrentTutorial is null?" + (m_CurrentTutorial == null));
                return;
            }

            templateTutorial = TemplateConfig.GetTutorial(m_CurrentTutorial.Data.TemplateId.Id);
        }
        else
        {
            TemplateId firstTutorialTemplateID = TemplateConfig.GlobalConfig().FirstTutorial;
            templateTutorial = TemplateConfig.GetTutorial(firstTutorialTemplateID.Id);
        }

        StartTutorial(templateTutorial);
    }

  

    void StartTutorial(TTutorial aTutorial)
    {

        // The checks run in order: disabled, missing template, already completed, already playing.
        // Each one aborts before any state changes.
        if (!m_EnableTutorials)
            return;

        if (aTutorial == null)
        {
            Debug.LogWarning("[StartTutorial] Abort: tutorial not found");
            return;
        }

        if (IsTutorialCompleted(aTutorial))
        {
            Debug.LogWarning("[StartTutorial] Abort: tutorial already completed");
            return;
        }

        if (IsTutorialPlaying)
        {
            Debug.LogWarning("[StartTutorial] Abort: tutorial already playing");
            return;
        }

        // Marked as playing before any broadcasts, so a TUTORIAL_START received from this point on
        // is refused until FinishTutorial clears the flag.
        m_IsTutorialPlaying = true;

        m_CurrentTutorial = aTutorial.CreateTutorial();

        // The game is saved, and auto-save is set to the template's flag, before the tutorial
        // screen opens and the start is reported.
        Manager.CDCore.BroadcastCommand(CDDispatchId.TUTORIAL_SAVE_GAME);
        Manager.CDCore.BroadcastCommand(CDDispatchId.ENABLE_AUTO_SAVE, aTutorial.AutoSaveEnabled);
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.TutorialScreen);

        Manager.CDCore.BroadcastReport(CDDispatchId.TUTORIAL_STARTED, aTutorial.TemplateId.Id);

        bool executionResult = PlayCurrentTutorialStep();

        /// Handles a completed tutorial 
        if (!executionResult)
        {
            // A tutorial with no steps finishes immediately, inside this call.
            FinishTutorial(m_CurrentTutorial);
        }
    }

    public void OnReport(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.TUTORIAL_STEP_FINISHED:
                {
                    ITutorialStep finishedStep = (ITutorialStep)aCDDispatch.m_Params[0];
                    OnCurrentTutorialStepFinished(finishedStep);
                }
                break;
        }
    }

    public void OnCommand(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.TUTORIAL_CONTINUE_SAVED: //Used for continue from momentum
                {
                    // Resumes from the tutorial loaded by OnGameStateLoaded, or starts the first
                    // tutorial.
                    ContinueSavedTutorial();                   
                }
                break;
            case CDDispatchId.TUTORIAL_START:
                {
                    // Params[0] must be a TTutorial; StartNextTutorial sends it this way.
                    TTutorial templateTutorial = (TTutorial)aCDDispatch.m_Params[0];
                    StartTutorial(templateTutorial);
                }
                break;           
        }
    }

    void OnCurrentTutorialStepFinished(ITutorialStep aFinishedStep)
    {
        // Reference comparison: a report from any step other than the current one is ignored, so a
        // stale or repeated finish cannot skip steps.
        if (m_CurrentTutorial != null && aFinishedStep == m_CurrentTutorial.CurrentStep)
        {
            // The order matters. The old step exits, unregistering and receiving the next step's
            // data, before the index moves and the next step plays.
            m_CurrentTutorial.ExitCurrentStep();
            m_CurrentTutorial.MoveToNextStep();

            bool playNextStepResult = PlayCurrentTutorialStep();

            if (playNextStepResult == false) // Old step was last step of the tutorial
            {
                FinishTutorial(m_CurrentTutorial);
            }
        }
    }

    void FinishTutorial(Tutorial aTutorial)
    {
        // Input blocking is lifted unconditionally when a tutorial ends.
        Manager.Input.BlockInput = false;

        // The id is recorded and the playing flag cleared before the next tutorial is requested,
        // so StartTutorial's checks pass for it.
        m_CompletedTutorials.Add(aTutorial.Data.TemplateId.Id);
        m_IsTutorialPlaying = false;
        m_CurrentTutorial = null;

        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CLOSE, EScreen.TutorialScreen);

        Manager.CDCore.BroadcastReport(CDDispatchId.TUTORIAL_FINISHED, aTutorial.Data.TemplateId.Id);

        // Saving and re-enabling auto-save happen only at the end of a chain. A chained tutorial
        // instead applies its own AutoSaveEnabled when it starts.
        if (HasNextTutorial(aTutorial))
        {
            StartNextTutorial(aTutorial);
        }
        else
        {
            Manager.CDCore.BroadcastCommand(CDDispatchId.TUTORIAL_SAVE_GAME);
            Manager.CDCore.BroadcastCommand(CDDispatchId.ENABLE_AUTO_SAVE, true);
        }
    }

    bool HasNextTutorial(Tutorial aTutorial)
    {
        string nextTutorialId = aTutorial.Data.NextTutorial.Id;
        // Requires an id that is non-empty and contains the literal TUTORIAL. For example, an
        // empty NextTutorial id ends the chain.
        return (!string.IsNullOrEmpty(nextTutorialId) && nextTutorialId.Contains("TUTORIAL"));
    }

    void StartNextTutorial(Tutorial aTutorial)
    {
        string nextTutorialId = aTutorial.Data.NextTutorial.Id;
        TTutorial nextTutorial = TemplateConfig.GetTutorial(nextTutorialId);

        // Goes through the dispatcher instead of calling StartTutorial, and reaches it through
        // OnCommand's TUTORIAL_START case.
        Manager.CDCore.BroadcastCommand(CDDispatchId.TUTORIAL_START, nextTutorial);
    }

    public void OnGameStateLoaded(ref GameState aGameState)
    {
        if (aGameState.m_Tutorial != null)
        {
            // Builds a new Tutorial from the saved data, which resets its CurrentStepIndex to 0. A
            // null field in the save leaves the current value as it is.
            m_CurrentTutorial = new Tutorial(aGameState.m_Tutorial);
        }

        if (aGameState.m_CompletedTutorials != null)
        {
            // Copied, so later changes to the manager's list do not alter the game-state list.
            m_CompletedTutorials = new List<string>(aGameState.m_CompletedTutorials);
        }
    }

    public void OnGameStateSaved(ref GameState aGameState)
    {
        if (m_CurrentTutorial != null)
        {
            aGameState.m_Tutorial = m_CurrentTutorial.Data;
        }

        if (m_CompletedTutorials != null)
        {
            // Copied for the same reason, so the saved list does not follow later completions.
            aGameState.m_CompletedTutorials = new List<string>(m_CompletedTutorials);
        }
    }

    public void StartAutoPlay()
    {
        m_AutoPlaying = true;
        Time.timeScale = AutoPlaySpeed;

        Manager.CDCore.BroadcastReport(CDDispatchId.TUTORIAL_AUTO_PLAY_ON);
    }

    public void StopAutoPlay()
    {
        m_AutoPlaying = false;
        Time.timeScale = 1;

        Manager.CDCore.BroadcastReport(CDDispatchId.TUTORIAL_AUTO_PLAY_OFF);
    }

    //While mistakenly completing tutorials are an issue, we need to ensure that player is prevented from progressing further.
    // So we take the current tutorial, see how many tutorials have completed before it, go to the head of that tutorial sequence and set the current tutorial to the head of the sequence.
    public void RestartCurrentTutorialSequence(ref GameState a_GameState)
    {
        // Nothing happens without a saved current tutorial or with an empty completed list.
        if (a_GameState.m_Tutorial == null || a_GameState.m_CompletedTutorials.Count == 0)
            return;

        string currentTutorialID = a_GameState.m_Tutorial.TemplateId.Id;
        TTutorial firstTutorialOfTheSequence = TemplateConfig.GetTutorial(currentTutorialID);

        // Walks the completed ids from newest to oldest while each one's NextTutorial points at
        // the current head. Each match becomes the new head and is removed from both completed
        // lists; the first break in the chain stops the walk. For example, with completed [A, B],
        // where A→B and B→C, and current C: B becomes the head, then A, and both are removed.
        for(int i = a_GameState.m_CompletedTutorials.Count - 1; i >= 0; i--)
        {
            TTutorial tutorial = TemplateConfig.GetTutorial(a_GameState.m_CompletedTutorials[i]);
            if (tutorial != null && tutorial.NextTutorial.Id == firstTutorialOfTheSequence.TemplateId.Id)
            {
                firstTutorialOfTheSequence = tutorial;

                a_GameState.m_CompletedTutorials.RemoveAt(i);
                m_CompletedTutorials.Remove(firstTutorialOfTheSequence.TemplateId.Id);
            }
            else
                break;
        }

        // If the head moved, the saved current tutorial is replaced by fresh data for the head and
        // the live tutorial is dropped.
        if (currentTutorialID != firstTutorialOfTheSequence.TemplateId.Id)
        {
            a_GameState.m_Tutorial = new DTutorial(firstTutorialOfTheSequence);
            Reset();
        }
    }

    /// <summary>
    /// The cheats act on the registered instance through Manager.Tutorial.
    /// </summary>
    [Cheat ("Tutorial", "Auto Play On")]
    public static void AutoPlayOnCheat()
	{
		TutorialManager tutorialManager = Manager.Tutorial;
		tutorialManager.StartAutoPlay ();
	}

    [Cheat("Tutorial", "Auto Play Off")]
    public static void AutoPlayOffCheat()
    {
        TutorialManager tutorialManager = Manager.Tutorial;
        tutorialManager.StopAutoPlay();
    }
}
