using System;
using Allalor.Igloo.AssetBundleUtil;
using Newtonsoft.Json;

/// Runtime data object used for playing a dialogue in the tutorial.
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class DTutorialPlayDialogueStep : DTutorialStep
{
    #region Constructors

    /// Parameterless constructor used by Json.Net
    public DTutorialPlayDialogueStep()
    {
    }

    /// Default constructor
    public DTutorialPlayDialogueStep(TTutorialPlayDialogueStep aTemplate)
        : base(aTemplate)
    {
    }

    #endregion

    #region Properties
    public TemplateId DialogueId
    {
        // Reads through to the template each call; the cast fails if this data was built from
        // another step type.
        get { return ((TTutorialPlayDialogueStep)Template).DialogueId; }
    }
    #endregion
}
