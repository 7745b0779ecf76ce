/*
 * Base card for the black market carousel. Setup stores the transaction, fills title, description
 * and discount texts and the card sprite, and records discount and tag states for the animator.
 * Because the animator may be uninitialized or lose parameters, those states are kept in fields
 * and reapplied in OnEnable and Show. Setup also subscribes to culture changes so texts are
 * rebuilt in a new language, and OnDestroy unsubscribes. Subclasses override the purchase, price
 * and text hooks.
 */
using allalor.localization.driver;

using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BlackMarketPanel : CarouselElement
{

    //Animator
    private static readonly string DISCOUNT_LOC = "UI_SCREEN_BlackMarket_DiscountPourcentage";
    private static readonly string ANIMATOR_DISCOUNT = "Discount";
    private static readonly string ANIMATOR_TAG = "Tag";

    /// <summary>
    /// Values are written to the animator's Discount parameter.
    /// </summary>
    public enum EState
    {
        Normal          = 0,
        Discounted      = 1,
    }

    [Header("Black Market Card")]
    [SerializeField] protected TextMeshProUGUI m_TitleText = null; //could be done is child with override or hard currency panel focus as well.
    [SerializeField] protected TextMeshProUGUI m_DescriptionText = null;
    [SerializeField] protected TextMeshProUGUI m_DiscountText = null;
    [SerializeField] protected Image m_Image = null; //should contain a lot of images specifically to this screen.
    protected TTransaction m_Transaction = null;

    //State
    private EState m_CardState = EState.Normal;
    private ETagState m_CardTagState = ETagState.None;

    //getter
    public TTransaction Transaction => m_Transaction;

    #region base functions

    public virtual void Setup(TTransaction aTransaction)
    {
        m_Transaction = aTransaction;

        UpdateTitleText();
        UpdateDescriptionText();
        ShowDiscount(HaveDiscount());
        // ShowTag keeps only MostPopular and BestValue from ActiveTag.
        ShowTag(m_Transaction.ActiveTag);

        if (m_Image != null)
        {
            m_Image.sprite = AssetDictionaryUtil.GetCardSprite(m_Transaction.AssetDictKey);
        }

        //just to update the discount
        LocalizationDriver.Instance.OnCultureChanged += new LocalizationDriver.OnCultureChangeDelegate(OnCultureChange);
    }

    protected virtual void OnEnable()
    {
        //we need to do this here as the card might not be instantiated at setup.
        SetAnimatorState(ANIMATOR_DISCOUNT, (int)m_CardState);
        SetAnimatorState(ANIMATOR_TAG, (int)m_CardTagState);
    }

    void OnCultureChange(LanguageAndCulture aPreviousLanguage, LanguageAndCulture aNewLanguage)
    {
        UpdateDiscountText();
        UpdateTitleText();
        UpdateDescriptionText();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        // The driver may already be gone during teardown, and then the unsubscribe is skipped.
        if (LocalizationDriver.Instance != null)
        {
            LocalizationDriver.Instance.OnCultureChanged -= OnCultureChange;
        }
    }

    #endregion

    #region helpers

    public bool HaveDiscount()
    {
        // Discount is a fraction of the price, and any positive value counts, e.g. 0.25 for 25
        // percent.
        return m_Transaction.Discount > 0;
    }

    protected virtual void UpdateDiscountText()
    {
        string discountText = LocalizationDriver.Instance.GetString(ELocSections.general, DISCOUNT_LOC);
        // The fraction becomes a whole percentage by truncation, e.g. 0.25 gives 25. The price
        // text is then refreshed through the UpdateDiscountPrice hook.
        ushort discountPercent = (ushort)(m_Transaction.Discount * 100);

        m_DiscountText.text = string.Format(discountText, discountPercent);
        UpdateDiscountPrice();
    }

    protected virtual void UpdateTitleText()
    {
        m_TitleText.text = LocalizationDriver.Instance.GetString(ELocSections.content, Transaction.Name);
    }

    #endregion

    #region buttons support

    public virtual void OnClickBtnPurchase()
    {
        // The default purchase grants the reward directly. An existing inventory item for the
        // template is reused or a new one is created, ITEM_ADD adds the reward quantity, and
        // SAVE_GAME is broadcast after it.
        TItem itemTemplate = m_Transaction.RewardItem.GetItem();
        BaseItem item = Manager.Inventory.TryGetItem(itemTemplate.Id, true);
        if (item == null)
        {
            item = Manager.Inventory.Create(itemTemplate);
        }


        Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_ADD, new DispatchAddItemContent(item, m_Transaction.RewardItem.Quantity, EventReasons.ItemBought, "Shop Screen", "Black Market item was bought"));


        Manager.CDCore.BroadcastCommand(CDDispatchId.SAVE_GAME);
    }

    public virtual void OnClickPanel()
    {
    }

    #endregion

    #region Animation support

    public void ShowDiscount(bool aIsShow)
    {
        if (aIsShow)
        {
            m_CardState = EState.Discounted;
            // The percentage text is only built for discounted cards.
            UpdateDiscountText(); //needed to generate the pourcentage.
        }
        else
        {
            m_CardState = EState.Normal;
        }

        SetAnimatorState(ANIMATOR_DISCOUNT, (int)m_CardState);
    }

    private void ShowTag(ETagState aTagState)
    {
        if (aTagState == ETagState.MostPopular)
        {
            m_CardTagState = ETagState.MostPopular;
        }
        else if (aTagState == ETagState.BestValue)
        {
            m_CardTagState = ETagState.BestValue;
        }
        else
        {
            // Any tag other than MostPopular and BestValue shows no tag.
            m_CardTagState = ETagState.None;
        }

        SetAnimatorState(ANIMATOR_TAG, (int)m_CardTagState);
    }

    protected void SetAnimatorState(string aParam, int aValue)
    {
        // Writes are skipped while the animator is not initialized; OnEnable and Show push the
        // stored states again later.
        if (m_Animator.isInitialized)
        {
            m_Animator.SetInteger(aParam, aValue);
        }
    }
    #endregion

    #region maths

    protected virtual int CalculateDiscount(TemplateItemLot aItemLot)
    {
        // Returns the discount amount in cost units, rounded up: quantity 150 at 0.25 gives 37.5,
        // returned as 38.
        float discountedValue = aItemLot.Quantity * m_Transaction.Discount;
        return Mathf.CeilToInt(discountedValue);
    }

    #endregion

    #region description override

    protected override void Show()
    {
        base.Show();
        //we need to do this here as the animator might get disable.
        SetAnimatorState(ANIMATOR_DISCOUNT, (int)m_CardState);
        SetAnimatorState(ANIMATOR_TAG, (int)m_CardTagState);
    }

    protected virtual void UpdateDescriptionText()
    {
        if (m_DescriptionText != null)
        {
            string quantityText = LocalizationDriver.Instance.GetString(ELocSections.content, m_Transaction.Description);
            // The localized description pattern receives the reward quantity with spaced
            // thousands.
            m_DescriptionText.text = string.Format(quantityText, FormatUtil.SpacedThousandsInteger((int)m_Transaction.RewardItem.Quantity));
        }
    }
    #endregion

    /// <summary>
    /// Empty hook called from UpdateDiscountText; subclasses write their own price text here.
    /// </summary>
    protected virtual void UpdateDiscountPrice()
    {   
    }
}
