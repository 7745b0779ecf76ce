/*
 * Defines a tutorial step template that holds a target EScreen and a list of integer arguments.
 * CreateData wraps it in a DTutorialChangeScreenStep, whose properties read through to the
 * template.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TTutorialChangeScreenStep : TTutorialStep
{
    [JsonProperty("NewScreen")]
    public EScreen NewScreen;

    [JsonProperty("Args")]
    public List<int> Args = new List<int>();

    public override ITutorialStep CreateData()
    {
        return new TutorialChangeScreenStep(new DTutorialChangeScreenStep(this));
    }
}

[Serializable, JsonObject(MemberSerialization.OptIn)]
public class DTutorialChangeScreenStep : DTutorialStep
{
    public DTutorialChangeScreenStep()
    {
    }

    public DTutorialChangeScreenStep(TTutorialChangeScreenStep aTemplate) : base(aTemplate)
    {
    }

    public EScreen NewScreen => ((TTutorialChangeScreenStep) Template).NewScreen;

    /// <summary>
    /// Hands out the list held by the template object, not a copy, so edits made through this
    /// property change that template.
    /// </summary>
    public List<int> Args => ((TTutorialChangeScreenStep) Template).Args;
}
