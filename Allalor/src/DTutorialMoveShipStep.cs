using System;
using Allalor.Igloo.AssetBundleUtil;
using Allalor.Igloo.ExtensionMethods;
using Newtonsoft.Json;

/// Runtime data object used for moving spaceship in the tutorial.
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class DTutorialMoveShipStep : DTutorialStep
{
    #region Constructors

    /// Parameterless constructor used by Json.Net
    public DTutorialMoveShipStep()
    {
    }

    /// Default constructor
    public DTutorialMoveShipStep(TTutorialMoveShipStep aTemplate): base(aTemplate)
    {
    }

    #endregion

    #region Properties
   /// <summary>
   /// Both getters read through to the template on every call, and the cast throws if this object
   /// was built from any other step template.
   /// </summary>
   public TemplateId ShuttleTemplate
    {
        get { return ((TTutorialMoveShipStep)Template).ShuttleTemplate; }
    }


	public TutorialDestinationType DestinationType
	{
		get { return ((TTutorialMoveShipStep)Template).DestinationType; }
	}

    #endregion
}
