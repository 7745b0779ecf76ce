using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// Saved state of a running tutorial: its template id and the index of the current step. The step
/// list and the next tutorial are read from the template.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class DTutorial : DBase
{
    [JsonProperty("currentStepIndex")]
    int m_CurrentStepIndex;

    /// <summary>
    /// Used by Json.Net when the save is read.
    /// </summary>
    public DTutorial()
    {
    }

    public DTutorial(TTutorial aTemplate) : base(aTemplate)
    {
    }

    public int CurrentStepIndex
    {
        get { return m_CurrentStepIndex; }
        set { m_CurrentStepIndex = value; }
    }

    /// <summary>
    /// A save naming a tutorial no longer in the templates gets an empty one (with the warning of
    /// TemplateConfig.GetTutorial).
    /// </summary>
    private TTutorial TutorialTemplate
    {
        get { return Template as TTutorial ?? TemplateConfig.GetTutorial(Id); }
    }

    public List<TemplateId> Steps
    {
        get { return TutorialTemplate.Steps; }
    }

    public TemplateId NextTutorial
    {
        get { return TutorialTemplate.NextTutorial; }
    }
}
