/*
 * Shows the popup for a race looked up by its string key. It fills in the localized race and
 * energy names, shows an animated Spine body or a static large texture, sets the race background,
 * adds a filled energy icon and plays the discovery sound. The OK button and the NewRacePopup
 * back-button handle both close the popup through one cooldown-guarded path, which broadcasts a
 * screen-close command instead of closing the popup directly.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using allalor.localization.driver;
using Spine.Unity;

public class PopupNewRace : BaseScreen
{
	[SerializeField]
	RawImage m_BackgroundImage = null;

	[SerializeField]
	private RawImage m_RawImgRaceBody = null;

	[SerializeField]
	private SkeletonGraphic m_SpineRaceBody = null;

    [SerializeField]
    private TextMeshProUGUI m_RaceText = null;

    [SerializeField]
    private TextMeshProUGUI m_EnergyTypeText = null;

    [SerializeField]
    private Transform m_EnergyIconContainer = null;

    [SerializeField]
    private ButtonEnergyType m_ButtonEnergyTypePrefab = null;

    public override void Setup(object aInfo)
    {
        base.Setup(aInfo);
        // The setup info is the race key as a string and is resolved through the race manager.
        Race lRace = Manager.Race.GetRace((string)aInfo);
        m_RaceText.text = LocalizationDriver.Instance.GetString(ELocSections.content, lRace.Data.Name);
        m_EnergyTypeText.text = LocalizationDriver.Instance.GetString(ELocSections.content, lRace.Energy.Name);

		// only display if ANIM file else display PNG
		if (Manager.Profile.UseCharactersAnimated && AssetDictionaryUtil.GetSkeletonData(lRace.Data.AssetDictKey) != null)
		{
			m_SpineRaceBody.gameObject.SetActive(true);
			m_RawImgRaceBody.gameObject.SetActive(false);
			m_SpineRaceBody.skeletonDataAsset = AssetDictionaryUtil.GetSkeletonData(lRace.Data.AssetDictKey);
			m_SpineRaceBody.material = AssetDictionaryUtil.GetMaterial(lRace.Data.AssetDictKey);
			m_SpineRaceBody.Initialize(true);
		}
		else
		{
			m_SpineRaceBody.gameObject.SetActive(false);
			m_RawImgRaceBody.gameObject.SetActive(true);
			m_RawImgRaceBody.texture = AssetDictionaryUtil.GetBigTexture(lRace.Data.AssetDictKey);
		}

		m_BackgroundImage.texture = AssetDictionaryUtil.GetBackgroundBig(lRace.Data.AssetDictKey);

        // Passing false keeps the prefab's local transform under the container.
        ButtonEnergyType lButtonEnergyType = Instantiate(m_ButtonEnergyTypePrefab, m_EnergyIconContainer, false);
        lButtonEnergyType.Setup(lRace.Energy.EnergyType, ButtonEnergyType.EState.NormalFilled);

        Manager.CDCore.BroadcastCommand (CDDispatchId.PLAYSOUND, SoundStringHolder.SPACEMAP_NEW_RACE_DISCOVERED);
    }

    public void OnOkButtonClicked()
    {
        // Returns without closing while the shared cooldown reports active for the 0.2 value, so
        // rapid repeat taps do not send close twice.
        if (GlobalCooldown.IsOnCooldown(.2f))
        {
            return;
        }
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CLOSE, EScreen.PopupNewRace);
    }

    public override void OnCommand(CDDispatch aCDDispatch)
    {
        if(aCDDispatch.m_DispatchID == CDDispatchId.EXECUTE_BACK_BUTTON_CODE)
        {
            ManageSubMenuBackButtonAction((EBackButtonHandle)aCDDispatch.m_Params[0]);
        }

        // The base screen sees every dispatch, including back-button ones, after they are handled
        // here.
        base.OnCommand(aCDDispatch);
    }

    private void ManageSubMenuBackButtonAction(EBackButtonHandle aBackButtonId)
    {
        if (aBackButtonId == EBackButtonHandle.NewRacePopup)
        {
            // The back button goes through the OK handler, so the same cooldown applies to it.
            OnOkButtonClicked();
        }
    }
}
