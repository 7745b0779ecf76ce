/*
 * Runtime data for a tutorial step that waits on a sub-screen. WaitScreen is read from the
 * template through a cast that throws on any other template type.
 */
using Newtonsoft.Json;

[System.Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class DTutorialWaitSubScreenStep : DTutorialStep
{
    public DTutorialWaitSubScreenStep()
    {
    }

    public DTutorialWaitSubScreenStep(TTutorialWaitSubScreenStep aTemplate)
        : base(aTemplate)
    {
    }

    public ESubScreen WaitScreen
    {
        get
        {
            return ((TTutorialWaitSubScreenStep)Template).WaitScreen;
        }
    }
}
