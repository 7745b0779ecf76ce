using System;
using Allalor.Igloo.AssetBundleUtil;
using Allalor.Igloo.ExtensionMethods;
using Newtonsoft.Json;

/// Runtime data object used for recalling spaceship in the tutorial.
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class DTutorialRecallShipStep : DTutorialStep
{
    #region Constructors

    /// Parameterless constructor used by Json.Net
    public DTutorialRecallShipStep()
    {
    }

    /// Default constructor
    public DTutorialRecallShipStep(TTutorialRecallShipStep aTemplate): base(aTemplate)
    {
    }

    #endregion

    #region Properties
   public TemplateId ShuttleTemplate
    {
        // Casts on each read, so this object only works when built from a TTutorialRecallShipStep;
        // any other template throws here.
        get { return ((TTutorialRecallShipStep)Template).ShuttleTemplate; }
    }

    #endregion
}
