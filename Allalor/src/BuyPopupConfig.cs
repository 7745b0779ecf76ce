/*
 * Describes a purchase popup: the base popup texts and close callback, plus lists of soft and hard
 * cost lots and a reason string. A static factory builds the district purchase version. It reads
 * the prices and template name of one grid entry and resolves every text through the localization
 * driver before calling the full constructor.
 */
using System.Collections.Generic;
using allalor.common;
using allalor.common.patterns;
using allalor.localization.driver;
using UnityEngine;

public class BuyPopupConfig : PopupConfig
{
	#region Config

	/// <summary>
	/// Keys in the general localization section. The title entry is used as a format string, and
	/// its first placeholder receives the district name.
	/// </summary>
	static readonly string LOC_BUY_DISTRICT_TITLE = "UI_POPUP_PurchaseDistrict_Title";
	static readonly string LOC_BUY_DISTRICT_DESC = "UI_POPUP_PurchaseDistrict_Desc";
	static readonly string LOC_BUY_DISTRICT_BUY = "UI_BTN_Buy";
	static readonly string LOC_BUY_DISTRICT_CANCEL = "UI_BTN_Cancel";

	#endregion Config

	#region Constructors

	public BuyPopupConfig()
	{
	}

	/// <summary>
	/// Forwards the texts and callback to PopupConfig, so both button-enable flags keep their
	/// default of true. The cost lists stay null when they are not given.
	/// </summary>
	public BuyPopupConfig(string aTitle,
	                      string aText,
	                      string aConfirmText,
	                      string aCancelText,
	                      string aReasonDetails,
	                      System.Action<EScreenResponse> aOnClose = null,
						  List<TemplateItemLot> aSoftCost = null,
	                      List<TemplateItemLot> aHardCost = null) : base(aTitle, aText, aConfirmText, aCancelText, aOnClose)
	{
		SoftCost = aSoftCost;
		HardCost = aHardCost;
		ReasonDetails = aReasonDetails;
	}

	#endregion Constructors

	#region Properties

	public List<TemplateItemLot> SoftCost
	{
		get;
		set;
	}

	public List<TemplateItemLot> HardCost
	{
		get;
		set;
	}

	public string ReasonDetails
	{
		get;
		set;
	}

	#endregion Properties

	#region Public methods
	/// <summary>
	/// Each cost list holds exactly one lot: the grid entry's soft price or its hard price.
	/// aGridIndex is used directly as an index into Manager.Grid.
	/// </summary>
	public static BuyPopupConfig CreateBuyDistrictPopupConfig(int aGridIndex, System.Action<EScreenResponse> aOnClose, string aReason = "Buying district")
	{
		List<TemplateItemLot> aSoftCost = new List<TemplateItemLot>();
		List<TemplateItemLot> aHardCost = new List<TemplateItemLot>();
		aSoftCost.Add(Manager.Grid[aGridIndex].SoftPrice);
		aHardCost.Add(Manager.Grid[aGridIndex].HardPrice);

		string lTitleLoc = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general, LOC_BUY_DISTRICT_TITLE);
		string lDistrictName = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.content, Manager.Grid[aGridIndex].Template.Name);
		// The district name comes from the content section and is upper-cased before formatting,
		// so a title template "Buy {0}" with the name "harbor" gives "Buy HARBOR".
		string lTitle = string.Format(lTitleLoc, lDistrictName.ToUpper());
		string lText = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general, LOC_BUY_DISTRICT_DESC);
		string lConfirmText = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general, LOC_BUY_DISTRICT_BUY);
		string lCancelText = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general, LOC_BUY_DISTRICT_CANCEL);

		// Resolved display strings, not keys, go into the title, text and button slots, and
		// aReason becomes ReasonDetails.
		return new BuyPopupConfig(lTitle, lText, lConfirmText, lCancelText, aReason, aOnClose, aSoftCost, aHardCost);
	}


	#endregion Public methods



}
