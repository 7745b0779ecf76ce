/*
 * Shows a popup for a race passed in directly. It shows either an animated Spine body or a static
 * large texture, adds an energy-type button, and fills in the localized race and energy names. A
 * back-button dispatch carrying this popup's own handle closes it, and every other dispatch is
 * handed to the base screen.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using allalor.localization.driver;
using Spine.Unity;

public class PopupNewHabitat : BaseScreen
{
    [SerializeField]
    private TextMeshProUGUI m_TxtEnergyName = null;

    [SerializeField]
    private TextMeshProUGUI m_TxtRaceName = null;

    [SerializeField]
    private RectTransform m_ButtonEnergyContainer = null;

    [SerializeField]
    private ButtonEnergyType m_ButtonEnergyPrefab = null;

	[SerializeField]
	private RawImage m_RawImgRaceBody = null;

	[SerializeField]
	private SkeletonGraphic m_SpineRaceBody = null;

    public override void Setup(object aInfo)
    {
        base.Setup(aInfo);
        // The setup info must already be a Race object, not a key, and the cast fails for any
        // other type.
        Race lRace = (Race)aInfo;

		// only display if ANIM file else display PNG
		if (Manager.Profile.UseCharactersAnimated && AssetDictionaryUtil.GetSkeletonData(lRace.Data.AssetDictKey) != null)
		{
			// The Spine view is used only when the profile allows animated characters and skeleton
			// data exists for the asset key. Both views are toggled so that exactly one of them is
			// visible.
			m_SpineRaceBody.gameObject.SetActive(true);
			m_RawImgRaceBody.gameObject.SetActive(false);
			m_SpineRaceBody.skeletonDataAsset = AssetDictionaryUtil.GetSkeletonData(lRace.Data.AssetDictKey);
			m_SpineRaceBody.material = AssetDictionaryUtil.GetMaterial(lRace.Data.AssetDictKey);
			// Initialize is called after the asset and material are assigned so the skeleton is
			// rebuilt from the new data.
			m_SpineRaceBody.Initialize(true);
		}
		else
		{
			m_SpineRaceBody.gameObject.SetActive(false);
			m_RawImgRaceBody.gameObject.SetActive(true);
			m_RawImgRaceBody.texture = AssetDictionaryUtil.GetBigTexture(lRace.Data.AssetDictKey);
		}

        UpdateRaceInfo(lRace);
    }

    private void UpdateRaceInfo(Race aRace)
    {
        // Each call creates a new button under the container. Passing false to SetParent keeps the
        // prefab's local layout instead of its world position.
        ButtonEnergyType lButtonEnergyType = Instantiate(m_ButtonEnergyPrefab);
        lButtonEnergyType.transform.SetParent(m_ButtonEnergyContainer, false);
        lButtonEnergyType.Setup(aRace.Energy.EnergyType, ButtonEnergyType.EState.NormalEmpty);

        m_TxtRaceName.text = LocalizationDriver.Instance.GetString(ELocSections.content, aRace.Data.Name);
        m_TxtEnergyName.text = LocalizationDriver.Instance.GetString(ELocSections.content, aRace.Energy.Name);
    }

    public override void OnCommand(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.EXECUTE_BACK_BUTTON_CODE:
                {
                    // The first parameter is expected to be an EBackButtonHandle. This case does
                    // not call the base, so the base screen never receives back-button dispatches
                    // from here.
                    ManageSubMenuBackButtonAction((EBackButtonHandle)aCDDispatch.m_Params[0]);
                    break;
                }
            default:
                {
                    base.OnCommand(aCDDispatch);
                    break;
                }
        }
    }

    private void ManageSubMenuBackButtonAction(EBackButtonHandle aBackButtonId)
    {
        switch (aBackButtonId)
        {
            // Handles other than this popup's own are ignored, so the popup stays open for them.
            case EBackButtonHandle.PopupNewHabitat:
                {
                    Close();
                    break;
                }
        }
    }
}
