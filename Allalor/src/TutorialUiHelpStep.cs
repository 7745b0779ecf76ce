/*
 * A tutorial step that shows help UI (text, a drag hint, target highlights and arrows) by
 * broadcasting display commands built from its data. Execute queues one control per config that
 * applies and shows those with no delay at once. OnUpdate, registered with the update manager,
 * counts the rest down each frame. The step finishes on a target-click, text-button or
 * drag-finished report. On exit it asks for the tutorial UI to be cleared and tells the UI whether
 * the next step's text can follow directly.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TutorialUiHelpStep : TutorialStep<DTutorialUiHelpStep>
{

    /// <summary>
    /// Keeps OnUpdate idle between listener registration and Execute, which can be separated by the
    /// step's start delay.
    /// </summary>
    bool m_Executed = false;

    List<ITutorialControl> m_ControlsToDisplay = new List<ITutorialControl>();

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="aTemplate"></param>
    public TutorialUiHelpStep(DTutorialUiHelpStep aTemplate) : base(aTemplate)
    {

    }

    
    public override void Execute()
    {
        base.Execute();

        // Text and drag each have their own flag. Targets and arrows below have none and get one
        // control per config.
        if (Data.TutorialTextConfig.DisplayText == true)
        {
            m_ControlsToDisplay.Add(new TutorialControl<TutorialTextConfig>(Data.TutorialTextConfig, DisplayText));
        }

        if (Data.TutorialDragConfig.DisplayDrag == true)
        {
            m_ControlsToDisplay.Add(new TutorialControl<TutorialDragConfig>(Data.TutorialDragConfig, DisplayDrag));
        }

        for (int i = 0; i < Data.TutorialTargetConfigs.Count; i++)
        {
            TutorialTargetConfig conf = Data.TutorialTargetConfigs[i];
            m_ControlsToDisplay.Add(new TutorialControl<TutorialTargetConfig>(conf, DisplayTarget));
        }

        for (int i = 0; i < Data.TutorialArrowConfigs.Count; i++)
        {
            TutorialArrowConfig conf = Data.TutorialArrowConfigs[i];
            m_ControlsToDisplay.Add(new TutorialControl<TutorialArrowConfig>(conf, DisplayArrow));
        }
      

        // Zero-delay controls display in this call; the others stay queued.
        DisplayReadyControls();

        m_Executed = true;
    }

    public override void RegisterListeners()
    {
        base.RegisterListeners();
        Manager.Update.Register(EUpdateType.Normal, OnUpdate);
    }

    public override void UnregisterListeners()
    {
        base.UnregisterListeners();
        Manager.Update.Unregister(EUpdateType.Normal, OnUpdate);
    }

    void OnUpdate()
    {
        if (m_Executed == false)
            return;

        
        for (int i = 0; i < m_ControlsToDisplay.Count; i++)
        {
            // Delays count down in scaled seconds, so autoplay's time scale shortens them. For
            // example, a 2-second delay at time scale 2 shows after 1 real second.
            m_ControlsToDisplay[i].Delay -= Time.deltaTime;        
        }

        DisplayReadyControls();
    }

    void DisplayReadyControls()
    {
        // Iterates backward so that RemoveAt does not skip the following control.
        for (int i = m_ControlsToDisplay.Count - 1; i >= 0; i--)
        {
            if (m_ControlsToDisplay[i].Delay <= 0)
            {
                m_ControlsToDisplay[i].CallDisplayAction();
                m_ControlsToDisplay.RemoveAt(i);
            }
        }
    }

    public override void OnReport(CDDispatch aCDDispatch)
    {
        base.OnReport(aCDDispatch);
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.TUTORIAL_TARGET_CLICKED:
            case CDDispatchId.TUTORIAL_TEXT_BUTTON_CLICKED:
            case CDDispatchId.TUTORIAL_DRAG_FINISHED:
                {
                    // Any of these reports finishes the step, whichever control raised it.
                    NotifyCurrentStepFinished();
                }
                break;
            case CDDispatchId.TUTORIAL_ELEMENT_ADDED:
                {
                    string id = (string)aCDDispatch.m_Params[0];
                    TutorialElement item = (TutorialElement)aCDDispatch.m_Params[1];
                    OnTutorialElemnentAdded(id, item);
                }
                break;
        }             
    }

    private void OnTutorialElemnentAdded(string aId, TutorialElement aItem)
    {
        // Queued controls that implement IElementIdHolder with a matching ElementId are displayed
        // at once, skipping the rest of their delay.
        for (int i = 0; i < m_ControlsToDisplay.Count; i++)
        {
            if (m_ControlsToDisplay[i] is IElementIdHolder)
            {
                IElementIdHolder idHolder = (IElementIdHolder)m_ControlsToDisplay[i];
                if (idHolder.ElementId == aId)
                {
                    m_ControlsToDisplay[i].CallDisplayAction();
                    m_ControlsToDisplay.RemoveAt(i);
                }
            }
        }
    }

    void DisplayText(TutorialTextConfig aTextConfig)
    {
        Manager.CDCore.BroadcastCommand(CDDispatchId.TUTORIAL_DISPLAY_TEXT, aTextConfig);
    }

    void DisplayTarget(TutorialTargetConfig aTargetConfig)
    {
        Manager.CDCore.BroadcastCommand(CDDispatchId.TUTORIAL_DISPLAY_TARGET, aTargetConfig);
    }

    void DisplayDrag(TutorialDragConfig aDragConfig)
    {
        Manager.CDCore.BroadcastCommand(CDDispatchId.TUTORIAL_DISPLAY_DRAG, aDragConfig);
    }

    void DisplayArrow(TutorialArrowConfig aArrowConfig)
    {
        Manager.CDCore.BroadcastCommand(CDDispatchId.TUTORIAL_DISPLAY_ARROW, aArrowConfig);
    }

    public override void Exit(DTutorialStep aNextStep)
    {
        base.Exit(aNextStep);

        bool queueTextForNextStep = false;

        if (aNextStep != null && aNextStep is DTutorialUiHelpStep)
        {
            DTutorialUiHelpStep conf = (DTutorialUiHelpStep)aNextStep;
            // Text is queued for the next step only when that step is also a UI help step showing
            // text at zero delay in the same position. For example, a next step with a
            // DisplayDelay of 0.5 gets no queued text.
            if (conf.TutorialTextConfig.DisplayText == true && conf.TutorialTextConfig.DisplayDelay == 0 && conf.TutorialTextConfig.TextPosition == Data.TutorialTextConfig.TextPosition)
            {
                queueTextForNextStep = true;
            }
        }

        Manager.CDCore.BroadcastCommand(CDDispatchId.TUTORIAL_CLEAR_UI, queueTextForNextStep);
    }


    /// <summary>
    /// Container for handling a single tutorial action
    /// </summary>
    class TutorialControl<T> : ITutorialControl where T : ITutorialControlConfig
    {
        T m_ControlConfig;
        float m_Delay;

        Action<T> m_DisplayAction;

        public TutorialControl(T aControlConfig, Action<T> aDisplayAction)
        {
            m_ControlConfig = aControlConfig;
            m_DisplayAction = aDisplayAction;

            // Configs without IDelayedDisplay get a delay of 0 and display during Execute.
            if (aControlConfig is IDelayedDisplay)
            {               
                m_Delay = ((IDelayedDisplay)aControlConfig).DisplayDelay;
            }
            else
            {
                m_Delay = 0;
            }
        }

        public float Delay
        {
            get { return m_Delay; }
            set { m_Delay = value; }
        }

        public Action<T> DisplayAction
        {
            get { return m_DisplayAction; }
        }

        public void CallDisplayAction()
        {
            // Does nothing when no display action was given.
            if (m_DisplayAction != null)
            {
                m_DisplayAction(m_ControlConfig);
            }
        }
       
    }

    /// <summary>
    /// A non-generic view, so controls of different config types can share one list.
    /// </summary>
    interface ITutorialControl
    {
        float Delay { get; set; }
        void CallDisplayAction();
    }
}
