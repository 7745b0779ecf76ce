/*
 * Fills a generic confirm/cancel popup from a PopupConfig and reports the user's choice through
 * the config's OnClose callback. Setup localizes each optional text from the "general" section,
 * hides the cancel button when it has no key, and applies the enable flags. Both button handlers
 * may close the screen and then invoke the callback with Okay or Close. A back-button command for
 * the GenericPopup id either acts as cancel or asks to quit the game.
 */
using System;
using DG.Tweening;
using allalor.common.patterns;
using allalor.localization.driver;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BasePopup : BaseScreen
{
    [SerializeField]
    protected TextMeshProUGUI m_TitleText;
    [SerializeField]
    protected TextMeshProUGUI m_DescriptionText;
    [SerializeField]
    protected TextMeshProUGUI m_ConfirmButtonText;
    [SerializeField]
    protected TextMeshProUGUI m_CancelButtonText;
    [SerializeField]
    protected Button m_CancelButton;
    [SerializeField]
    protected Button m_ConfirmButton;

    protected Action<EScreenResponse> m_OnButtonClicked;
    protected PopupConfig m_Config;

    public override void Setup(object aInfo)
    {
        base.Setup(aInfo);

        // This is a direct cast, so a payload of any other type throws InvalidCastException. A
        // null payload throws NullReferenceException at the unconditional OnClose read below.
        PopupConfig config = (PopupConfig)aInfo;
        m_Config = config;

        if (m_TitleText != null)
        {
            m_TitleText.text = Singleton<LocalizationDriver>.Instance.GetStringOrElse("general", config.TitleLocKey);
        }

        if (m_DescriptionText != null)
        {
            m_DescriptionText.text = Singleton<LocalizationDriver>.Instance.GetStringOrElse("general", config.TextLocKey);
        }

        if (m_ConfirmButtonText != null)
        {
            m_ConfirmButtonText.text = Singleton<LocalizationDriver>.Instance.GetStringOrElse("general", config.ConfirmButtonLocKey);
        }

        if (m_CancelButtonText != null)
        {
            m_CancelButtonText.text = Singleton<LocalizationDriver>.Instance.GetStringOrElse("general", config.CancelButtonLocKey);
        }

        if (m_CancelButton != null)
        {
            m_CancelButton.gameObject.SetActive(!string.IsNullOrEmpty(config.CancelButtonLocKey));
            m_CancelButton.interactable = config.IsCancelButtonEnable;
        }

        if (m_ConfirmButton != null)
        {
            m_ConfirmButton.interactable = config.IsConfirmButtonEnable;
        }

        m_OnButtonClicked += config.OnClose;
    }

    public virtual void BtnConfirm_OnClick()
    {
        if (m_Config.CloseOnConfirm)
        {
            Close();
        }

        if (m_OnButtonClicked != null)
        {
            m_OnButtonClicked.Invoke(EScreenResponse.Okay);
        }
    }

    public virtual void BtnCancel_OnClick()
    {
        if (m_Config.CloseOnConfirm)
        {
            Close();
        }

        if (m_OnButtonClicked != null)
        {
            m_OnButtonClicked.Invoke(EScreenResponse.Close);
        }
    }

    public override void OnCommand(CDDispatch aCDDispatch)
    {
        if (aCDDispatch.m_DispatchID == CDDispatchId.EXECUTE_BACK_BUTTON_CODE)
        {
            // m_Params[0] must hold an EBackButtonHandle. The base handler still runs afterwards
            // for every command.
            ManageSubMenuBackButtonAction((EBackButtonHandle)aCDDispatch.m_Params[0]);
        }
        base.OnCommand(aCDDispatch);
    }

    private void ManageSubMenuBackButtonAction(EBackButtonHandle aBackButtonId)
    {
        if (aBackButtonId == EBackButtonHandle.GenericPopup)
        {
            // On the PopupExit screen, back always cancels. ValerianBackButtonManager gives that
            // popup's cancel button the Stay text and ignores the Close response, so the game
            // keeps running. On other screens, while the BackButton feature is locked, back opens
            // the quit confirmation instead of cancelling.
            if (Manager.FeaturesUnlock.IsFeatureUnlocked(EGameFeature.BackButton) || ScreenType == EScreen.PopupExit)
            {
                BtnCancel_OnClick();
            }
            else
            {
                Manager.BackButtonManager.ShowQuitGameConfirmation();
            }
        }
    }
}
