/*
 * Runtime data for a tutorial step that waits on a screen. Both properties read from the template,
 * and their casts throw if Template is not a TTutorialWaitScreenStep.
 */
using Newtonsoft.Json;

[System.Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class DTutorialWaitScreenStep : DTutorialStep
{
    public DTutorialWaitScreenStep()
    {
    }

    public DTutorialWaitScreenStep(TTutorialWaitScreenStep aTemplate)
        : base(aTemplate)
    {
    }

    public EScreen NewScreen
    {
        get
        {
            return ((TTutorialWaitScreenStep)Template).NewScreen;
        }
    }

    public TTutorialWaitScreenStep.EWaitType WaitType
    {
        get
        {
            return ((TTutorialWaitScreenStep)Template).WaitType;
        }
    }
}
