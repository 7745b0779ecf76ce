/*
 * Defines a tutorial step template that holds one element id string. CreateData wraps it in a
 * DTutorialClickElement, whose ElementId reads the template's value, and passes that to a
 * TutorialClickElement.
 */
using System;
using Newtonsoft.Json;

[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TTutorialClickElement : TTutorialStep
{
    [JsonProperty("ElementId")]
    public string ElementId;

    public override ITutorialStep CreateData()
    {
        return new TutorialClickElement(new DTutorialClickElement(this));
    }
}

[Serializable, JsonObject(MemberSerialization.OptIn)]
public class DTutorialClickElement : DTutorialStep
{
    public DTutorialClickElement()
    {
    }

    public DTutorialClickElement(TTutorialClickElement aTemplate) : base(aTemplate)
    {
    }

    public string ElementId => ((TTutorialClickElement) Template).ElementId;
}
