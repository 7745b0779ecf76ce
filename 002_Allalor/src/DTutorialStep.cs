using System;
using Newtonsoft.Json;

/// <summary>
/// Runtime data of a tutorial step. Its values are read through the template it was built from;
/// only the template id is serialized, and the template is looked up again from it.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class DTutorialStep
{
    [JsonProperty("templateId")]
    TemplateId m_TemplateId = new TemplateId();

    TTutorialStep m_Template;

    /// <summary>
    /// Used by Json.Net.
    /// </summary>
    public DTutorialStep()
    {
    }

    public DTutorialStep(TTutorialStep aTemplate)
    {
        m_Template = aTemplate;
        m_TemplateId = aTemplate.TemplateId;
    }

    public TTutorialStep Template
    {
        get
        {
            if (m_Template == null)
            {
                m_Template = TemplateConfig.GetTutorialStep(m_TemplateId.Id);
            }
            return m_Template;
        }
    }

    public string Id
    {
        get { return m_TemplateId.Id; }
    }

    public float StartDelay
    {
        get { return Template.StartDelay; }
    }

    public bool BlockInputs3D
    {
        get { return Template.BlockInputs3D; }
    }

    public bool BlockInputsUI
    {
        get { return Template.BlockInputsUI; }
    }
}
