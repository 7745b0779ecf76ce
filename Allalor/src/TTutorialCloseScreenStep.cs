/*
 * Defines a tutorial step template naming one EScreen; CreateData wraps it in a
 * DTutorialCloseScreenStep that reads the value back through a cast.
 */
using System;
using Newtonsoft.Json;

[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TTutorialCloseScreenStep : TTutorialStep
{
    /// <summary>
    /// The JSON key is "NewScreen" even though the field is ScreenToClose, so the data must use
    /// that key.
    /// </summary>
    [JsonProperty("NewScreen")]
    public EScreen ScreenToClose;

    public override ITutorialStep CreateData()
    {
        return new TutorialCloseScreenStep(new DTutorialCloseScreenStep(this));
    }
}

[Serializable, JsonObject(MemberSerialization.OptIn)]
public class DTutorialCloseScreenStep : DTutorialStep
{
    public DTutorialCloseScreenStep()
    {
    }

    public DTutorialCloseScreenStep(TTutorialCloseScreenStep aTemplate) : base(aTemplate)
    {
    }

    public EScreen ScreenToClose => ((TTutorialCloseScreenStep) Template).ScreenToClose;
}
