using System;
using allalor.common.patterns;
using allalor.localization.driver;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reward tile (daily login, reputation reward): the item's picture and quantity, its claim status
/// and, for the daily rewards, its day. A click runs the claim action given to Refresh (only while
/// claimable) and, for items that have a detail view, opens it in PopupPreview with the popup keys
/// set on the tile. States go to the animator.
/// </summary>
public class ButtonItemGeneric : MonoBehaviour
{
    public enum EStatus
    {
        Unclaimed,
        Claimable,
        Claimed
    }

    public enum EDaily
    {
        Normal,
        EndWeek,
        LastDay
    }

    private const string DEFAULT_POPUP_TITLE = "UI_POPUP_PreviewItem_Title";
    private const string DEFAULT_POPUP_BUTTON = "UI_BTN_Ok";

    [SerializeField] private RawImage m_RawImage;
    [SerializeField] private TextMeshProUGUI m_QtyText;
    [SerializeField] private TextMeshProUGUI m_DayText;
    [SerializeField] private Animator m_Animator;
    [SerializeField] private Button m_Button;

    private BaseItem m_Item;
    private int m_Quantity;
    private EStatus m_Status;
    private Action m_OnClaim;
    private string m_PopupTitleKey = DEFAULT_POPUP_TITLE;
    private string m_PopupButtonKey = DEFAULT_POPUP_BUTTON;

    public Button Button { get { return m_Button; } }

    public EStatus Status { get { return m_Status; } }

    private void Awake()
    {
        if (m_Button != null)
        {
            m_Button.onClick.AddListener(Btn_OnClick);
        }
    }

    /// <summary>
    /// A template is shown through a new (unowned) item of it.
    /// </summary>
    public void Refresh(TItem aItem, int aQuantity, EStatus aStatus, Action aOnClaim)
    {
        Refresh(Manager.Inventory.Create(aItem), aQuantity, aStatus, aOnClaim);
    }

    public void Refresh(BaseItem aItem, int aQuantity, EStatus aStatus, Action aOnClaim)
    {
        m_Item = aItem;
        m_Quantity = aQuantity;
        m_Status = aStatus;
        m_OnClaim = aOnClaim;

        if (aItem != null)
        {
            if (m_RawImage != null)
            {
                m_RawImage.texture = AssetDictionaryUtil.GetBigRewardTexture(aItem.GetData().AssetDictKey);
            }
            SetAnimatorInteger("Rarity", (int)aItem.GetData().Rarity);
        }
        if (m_QtyText != null)
        {
            m_QtyText.text = FormatUtil.SpacedThousandsInteger(aQuantity);
        }
        SetAnimatorInteger("Status", (int)aStatus);
        if (m_Button != null)
        {
            m_Button.interactable = aStatus == EStatus.Claimable || HasPreview();
        }
    }

    public void SetDaily(EDaily aDaily)
    {
        SetAnimatorInteger("Daily", (int)aDaily);
    }

    /// <summary>
    /// Day number of a daily reward, from 1.
    /// </summary>
    public void ShowDay(int aDay)
    {
        if (m_DayText != null)
        {
            m_DayText.text = aDay.ToString();
        }
    }

    public void SetPopupLocKeys(string aTitleKey, string aButtonKey = DEFAULT_POPUP_BUTTON)
    {
        m_PopupTitleKey = aTitleKey;
        m_PopupButtonKey = aButtonKey;
    }

    public void ResetPopupLocKeys()
    {
        SetPopupLocKeys(DEFAULT_POPUP_TITLE, DEFAULT_POPUP_BUTTON);
    }

    /// <summary>
    /// Currencies, resources and race lore have no detail view.
    /// </summary>
    public bool HasPreview()
    {
        if (m_Item == null)
        {
            return false;
        }
        switch (m_Item.GetData().Category)
        {
            case EItemCategory.SoftCurrency:
            case EItemCategory.HardCurrency:
            case EItemCategory.Resource:
            case EItemCategory.RaceLore:
                return false;
            default:
                return true;
        }
    }

    public void AttachTutorialButtonElement(string aId)
    {
        m_Button.InjectTutorialElement(aId);
    }

    public void Btn_OnClick()
    {
        bool isClaim = m_Status == EStatus.Claimable && m_OnClaim != null;

        if (HasPreview())
        {
            LocalizationDriver localization = Singleton<LocalizationDriver>.Instance;
            // A claimed reward is shown as a reward: its popup plays the reward sounds.
            Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.PopupPreview, new object[]
            {
                m_Item,
                (float)m_Quantity,
                localization.GetString(ELocSections.general, m_PopupTitleKey),
                localization.GetString(ELocSections.general, m_PopupButtonKey),
                isClaim
            });
        }

        if (isClaim)
        {
            m_OnClaim();
        }
    }

    private void SetAnimatorInteger(string aName, int aValue)
    {
        if (m_Animator != null && m_Animator.isInitialized)
        {
            m_Animator.SetInteger(aName, aValue);
        }
    }
}
