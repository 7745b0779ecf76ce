/*
 * Template for a tutorial step that waits on a sub-screen. CreateData builds a runtime step whose
 * data refers back to this template.
 */
using Newtonsoft.Json;

[System.Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class TTutorialWaitSubScreenStep : TTutorialStep
{
    [JsonProperty("WaitScreen")]
    public ESubScreen WaitScreen;

    public TTutorialWaitSubScreenStep()
    {
    }

    public override ITutorialStep CreateData()
    {
        return new TutorialWaitSubScreenStep(new DTutorialWaitSubScreenStep(this));
    }
}
