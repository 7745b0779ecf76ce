using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// Saved state of a running tutorial: its template id and the index of the current step. The step
/// list and the next tutorial are read from the template.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class DTutorial
{
    [JsonProperty("templateId")]
    TemplateId m_TemplateId = new TemplateId(ETemplateType.Tutorial);

    [JsonProperty("currentStepIndex")]
    int m_CurrentStepIndex;

    TTutorial m_Template;

    /// <summary>
    /// Used by Json.Net when the save is read.
    /// </summary>
    public DTutorial()
    {
    }

    public DTutorial(TTutorial aTemplate)
    {
        m_Template = aTemplate;
        m_TemplateId = aTemplate.TemplateId;
    }

    public TemplateId TemplateId
    {
        get { return m_TemplateId; }
    }

    public int CurrentStepIndex
    {
        get { return m_CurrentStepIndex; }
        set { m_CurrentStepIndex = value; }
    }

    /// <summary>
    /// A save only holds the id; the template is looked up on first use.
    /// </summary>
    public TTutorial Template
    {
        get
        {
            if (m_Template == null)
            {
                m_Template = TemplateConfig.GetTutorial(m_TemplateId.Id);
            }
            return m_Template;
        }
    }

    public List<TemplateId> Steps
    {
        get { return Template.Steps; }
    }

    public TemplateId NextTutorial
    {
        get { return Template.NextTutorial; }
    }
}
