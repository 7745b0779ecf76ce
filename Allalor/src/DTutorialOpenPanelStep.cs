using System;
using Allalor.Igloo.AssetBundleUtil;
using Newtonsoft.Json;

/// Runtime data object used for opening a panel in the tutorial.
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class DTutorialOpenPanelStep : DTutorialStep
{
	#region Constructors

	/// Parameterless constructor used by Json.Net
	public DTutorialOpenPanelStep()
	{
	}

	/// Default constructor
	public DTutorialOpenPanelStep(TTutorialOpenPanelStep aTemplate): base(aTemplate)
	{
	}

	#endregion

    #region Properties

    public EPanel PanelToOpen
    {
        get { return ((TTutorialOpenPanelStep)Template).PanelToOpen; }
    }

    public TItem PanelData
    {
        // Looks the item up through TemplateConfig on every access; nothing is cached here, so
        // repeated reads repeat the lookup.
        get { return TemplateConfig.GetItem(((TTutorialOpenPanelStep) Template).PanelData.Id); }
    }
    #endregion
}
