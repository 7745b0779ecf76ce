/*
 * Template for a tutorial step that waits for a screen to open or close. Only the two JsonProperty
 * fields are serialized, and CreateData wraps new runtime data around this template.
 */
using Newtonsoft.Json;

[System.Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class TTutorialWaitScreenStep : TTutorialStep
{
    public enum EWaitType
    {
        OpenScreen,
        CloseScreen
    }

    [JsonProperty("WaitType")]
    public EWaitType WaitType;

    [JsonProperty("NewScreen")]
    public EScreen NewScreen;

    public TTutorialWaitScreenStep()
    {
    }

    public override ITutorialStep CreateData()
    {
        return new TutorialWaitScreenStep(new DTutorialWaitScreenStep(this));
    }
}
