/*
 * Wraps a saved DTutorial record together with the live step objects built from its template ids,
 * and tracks progress through the record's CurrentStepIndex. The constructor resets that index to
 * 0 and builds one step per entry in Steps, so the steps line up with the data by position.
 * Callers drive each step in order: ExecuteCurrentStep (directly or after a delay), then
 * ExitCurrentStep, then MoveToNextStep. CurrentStep and NextStep return null once the index runs
 * past the list.
 */
using System.Collections;
using System.Collections.Generic;
using Allalor.Igloo.ExtensionMethods.Dotnet;
using UnityEngine;

using Newtonsoft.Json;

[System.Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class Tutorial
{
    /// <summary>
    /// Only m_Data is serialized (opt-in). The step list is rebuilt from it by the constructor.
    /// </summary>
    [JsonProperty("data")]
    DTutorial m_Data;

    List<ITutorialStep> m_AllSteps;   
    
    public Tutorial(DTutorial aData)
    {
        m_Data = aData;
        // Constructing always restarts at the first step, even for a record loaded from a save.
        aData.CurrentStepIndex = 0;

        m_AllSteps = new List<ITutorialStep>();
        for (int i = 0; i < aData.Steps.Count; i++)
        {
            m_AllSteps.Add(CreateStep(aData.Steps[i]));                    
        }      
    }

    public DTutorial Data
    {
        get { return m_Data; }
    }

    public ITutorialStep CurrentStep
    {
        get
        {
            // An index equal to or beyond the step count marks the end. For example, with 3 steps,
            // index 3 gives null.
            if (m_Data.CurrentStepIndex < m_AllSteps.Count)
                return m_AllSteps[m_Data.CurrentStepIndex];
            else // End of Tutorial
                return null;
        }
    }

    public ITutorialStep NextStep
    {
        get
        {
            // Looks one step ahead, so on the last step (index 2 of 3) this returns null.
            if (m_Data.CurrentStepIndex + 1 < m_AllSteps.Count)
                return m_AllSteps[m_Data.CurrentStepIndex + 1];
            else // End of Tutorial
                return null;
        }
    }

    ITutorialStep CreateStep(TemplateId aTemplateId)
    {
        TTutorialStep templateStep = TemplateConfig.GetTutorialStep(aTemplateId.Id);
        return templateStep.CreateData();
    }

    public void ExecuteCurrentStep()
    {
        if (CurrentStep != null)
        {
            // Listeners are registered before Execute so that reports raised while executing reach
            // the step.
            CurrentStep.RegisterListeners();
            CurrentStep.Execute();
        }
    }

    public IEnumerator ExecuteCurrentStepDelayed(float aDelay)
    {
        yield return new WaitForSeconds(aDelay);
        ExecuteCurrentStep();
    }

    public void ExitCurrentStep()
    {
        if (CurrentStep != null)
        {
            CurrentStep.UnregisterListeners();

            // Stays null when the current step is the last one, so Exit is told there is no
            // following step.
            DTutorialStep nextStep = null;

            ITutorialStep nextstepData = this.NextStep;

            if (nextstepData != null)
                nextStep = nextstepData.BaseData;

            CurrentStep.Exit(nextStep);
        }
    }

    public void MoveToNextStep()
    {
        // There is no bounds check here. Running past the end shows up as CurrentStep returning
        // null.
        m_Data.CurrentStepIndex++;
    }

}
