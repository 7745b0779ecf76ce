/*
 * Shows one purchasable transaction at a time on a shop page, with optional next and previous
 * buttons to step through several. The owning screen calls Setup once per transaction. The first
 * call wires the buttons and displays that transaction, and later calls only add to the list.
 * Display works out the price after any discount, hands it to the purchase button, and refreshes
 * the texts, the icon and the animator parameters. Discount and tag states are cached in fields so
 * that OnEnable can push them to the animator again. Subclasses react to a purchase by overriding
 * OnClickBtnPurchase.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using allalor.localization.driver;

public class BlackMarketPage : MonoBehaviour
{
    /// <summary>
    /// Sent to the animator's ButtonQty integer; Display resets it to One every time it runs.
    /// </summary>
    public enum EButtonQty
    {
        One,
        Two
    }

    /// <summary>
    /// Cached in m_State and sent as the Discount animator integer, with Normal as 0 and Discounted
    /// as 1.
    /// </summary>
    public enum EState
    {
        Normal,
        Discounted
    }
    
    private static readonly string DISCOUNT_LOC = "UI_SCREEN_BlackMarket_DiscountPourcentage";
    private static readonly string ANIMATOR_DISCOUNT = "Discount";
    private static readonly string ANIMATOR_TAG = "Tag";
    private static readonly string ANIMATOR_BTN_QUANTITY = "ButtonQty";
    
    [Header("Generic")]
    [SerializeField] private Animator m_Animator;
    [SerializeField] private TextMeshProUGUI m_DiscountText;
    [SerializeField] private TextMeshProUGUI m_TitleText;
    [SerializeField] private TextMeshProUGUI m_DescriptionText;
    
    [Header("Purchase")]
    [SerializeField] private TransactionButton m_BtnPurchase;
    [SerializeField] private Image m_DiscountIcon;
    [SerializeField] private TextMeshProUGUI m_DiscountPriceText;

    [Header("Multi Page")]
    [SerializeField] private bool m_UseMultiPage;
    [SerializeField] private Button m_NextButton;
    [SerializeField] private Button m_PreviousButton;

    /// <summary>
    /// The transaction on screen, set by Display. The discount, text and purchase checks all read
    /// it and need it to be non-null.
    /// </summary>
    protected TTransaction m_CurrentTransaction;
    private bool m_IsInitialized;
    private EState m_State;
    private ETagState m_Tag;
    
    /// <summary>
    /// Transactions in the order Setup received them, which is the order next and previous
    /// navigation walks. m_ItemList holds the single price lot given to the purchase button and is
    /// rebuilt on each Display.
    /// </summary>
    protected List<TTransaction> m_Transactions = new List<TTransaction>();
    protected List<TemplateItemLot> m_ItemList = new List<TemplateItemLot>();
    
    public bool IsInitialized { get { return m_IsInitialized; } }
    /// <summary>
    /// Position of the shown transaction in m_Transactions, or -1 before the first Display.
    /// </summary>
    public int TransactionIndex { get { return m_Transactions.IndexOf(m_CurrentTransaction); } }

    public virtual void Awake()
    { }

    protected virtual void OnEnable()
    {
        // SetAnimatorState skips an animator that is not initialized, so values set while the
        // object was inactive are reapplied here from the cached fields.
        SetAnimatorState(ANIMATOR_DISCOUNT, (int)m_State);
        SetAnimatorState(ANIMATOR_TAG, (int)m_Tag); 
    }

    public void Setup(TTransaction aTransaction)
    {
        // A transaction that is already in the list is ignored, so calling Setup again for it only
        // refreshes the discount and the tag.
        if (!m_Transactions.Contains(aTransaction))
        {
            m_Transactions.Add(aTransaction);
            RefreshNavigationButtons();
        }

        // Only the first transaction is displayed automatically; later ones are reached through
        // navigation or a subclass.
        if (!m_IsInitialized)
        {
            Initialize();
            m_IsInitialized = true;
            Display(aTransaction);
        }

        ShowDiscount(HaveDiscount());
        ShowTag(m_CurrentTransaction.ActiveTag);
        // Removing the handler before adding it keeps a single subscription however many times
        // Setup runs.
        LocalizationDriver.Instance.OnCultureChanged -= OnCultureChange;
        LocalizationDriver.Instance.OnCultureChanged += OnCultureChange;
    }
    
    public virtual void OnDestroy()
    {
        // The driver may already be gone during teardown, hence the null check.
        if (LocalizationDriver.Instance != null)
        {
            LocalizationDriver.Instance.OnCultureChanged -= OnCultureChange;
        }
    }

    protected virtual void Initialize()
    {
        if (m_NextButton != null)
            m_NextButton.onClick.AddListener(OnNextButtonClick);
        
        if (m_PreviousButton != null)
            m_PreviousButton.onClick.AddListener(OnPreviousButtonClick);
    }

    /// <summary>
    /// Next is shown only when a later transaction exists, and previous only when an earlier one
    /// does. With three transactions both show at index 1, and only previous shows at index 2.
    /// </summary>
    private void RefreshNavigationButtons()
    {
        if (m_NextButton != null)
            m_NextButton.gameObject.SetActive(TransactionIndex<m_Transactions.Count-1);
        
        if (m_PreviousButton != null)
            m_PreviousButton.gameObject.SetActive(TransactionIndex>0);
    }

    private void OnNextButtonClick()
    {
        int index = TransactionIndex;
        if (index < m_Transactions.Count-1)
        {
            Display(m_Transactions[++index]);
        }
    }

    private void OnPreviousButtonClick()
    {
        int index = TransactionIndex;
        if (index > 0)
        {
            Display(m_Transactions[--index]);
        }
    }

    protected virtual void Display(TTransaction aTransaction)
    {
        // Set first because HaveDiscount, CalculateDiscount and the text updates all read
        // m_CurrentTransaction.
        m_CurrentTransaction = aTransaction;
        m_ItemList.Clear();
        // The cast requires a TTransactionNormal; any other transaction type throws here.
        TemplateItemLot cost = ((TTransactionNormal)aTransaction).Cost;

        // Discount is a fraction of the price. For example, cost 10 with discount 0.15 gives 1.5,
        // which rounds up to 2, so the lot becomes 8. A discount above 1 would make the amount
        // negative, so it is clamped to 0.
        if (HaveDiscount())
        {
            int amountToRemove = CalculateDiscount(cost);
            int newAmmount = (int)cost.Quantity - amountToRemove;
            if (newAmmount < 0)
            {
                newAmmount = 0;
            }
            TemplateItemLot discountCost = new TemplateItemLot(cost.TemplateId, newAmmount);
            m_ItemList.Add(discountCost);
        }
        else
        {
            m_ItemList.Add(cost);
        }

        // The button receives m_ItemList itself, so its price lot is the discounted one.
        // IsPurchaseAvailable is passed as the callback that checks the player can pay that price.
        m_BtnPurchase.Setup("Shop Screen", aTransaction.ReasonDetails, m_ItemList, OnClickBtnPurchase, IsPurchaseAvailable);
        m_DiscountIcon.sprite = AssetDictionaryUtil.GetCardSprite(cost.GetItem().AssetDictKey);
        ShowDiscount(HaveDiscount());
        ShowTag(m_CurrentTransaction.ActiveTag);

        UpdateTitleText();
        UpdateDescriptionText();

        SetButtonQuantity(EButtonQty.One);

        // Setup refreshes these buttons whenever it adds a new transaction, regardless of this
        // flag.
        if (m_UseMultiPage)
        {
            RefreshNavigationButtons();
        }
    }

    public virtual void OnClickBtnPurchase()
    { }

    protected virtual void OnCultureChange(LanguageAndCulture aPreviousLanguage, LanguageAndCulture aNewLanguage)
    {
        UpdateDiscountText();
        UpdateTitleText();
        UpdateDescriptionText();
    }

    private void UpdateTitleText()
    {
        m_TitleText.text = LocalizationDriver.Instance.GetString(ELocSections.content, m_CurrentTransaction.Name);
    }

    private void UpdateDescriptionText()
    {
        if (m_DescriptionText != null)
        {
            m_DescriptionText.text = LocalizationDriver.Instance.GetString(ELocSections.content, m_CurrentTransaction.Description);
        }
    }

    private void SetButtonQuantity(EButtonQty aButtonQty)
    {
        SetAnimatorState(ANIMATOR_BTN_QUANTITY, (int)aButtonQty);
    }

    public bool HaveDiscount()
    {
        // A zero or negative value means no discount.
        return m_CurrentTransaction.Discount > 0;
    }

    protected int CalculateDiscount(TemplateItemLot aItemLot)
    {
        // Rounds up, so the amount removed is never less than the exact fraction of the price.
        float newPrice = aItemLot.Quantity * m_CurrentTransaction.Discount;
        return Mathf.CeilToInt(newPrice);
    }

    private bool IsPurchaseAvailable()
    {
        // Compares the player's hard currency with the price currently set on the purchase button,
        // not with the raw transaction cost.
        return Manager.Inventory.GetItemQuantityById(TemplateConfig.GetHardCurrency().Id, true) >= m_BtnPurchase.CurrentPrice.Quantity;
    }

    protected void UpdateDiscountPrice()
    {
        TemplateItemLot cost = ((TTransactionNormal)m_CurrentTransaction).Cost;
        // Shows the undiscounted cost next to the discount percentage.
        m_DiscountPriceText.text = cost.Quantity.ToString();
    }

    protected virtual void UpdateDiscountText()
    {
        string locString = LocalizationDriver.Instance.GetString(ELocSections.general, DISCOUNT_LOC);
        // Converts the fraction to a whole percentage, truncating toward zero. For example, 0.25
        // becomes 25, which fills the first placeholder of the localized string.
        ushort discountPourcentage = (ushort)(m_CurrentTransaction.Discount * 100);
        m_DiscountText.text = string.Format(locString, discountPourcentage);
        UpdateDiscountPrice();
    }

    public void ShowDiscount(bool aIsShow)
    {
        // Only the discounted state refreshes the percentage and price texts; the state is cached
        // for OnEnable either way.
        if (aIsShow)
        {
            m_State = EState.Discounted;
            UpdateDiscountText();
        }
        else
        {
            m_State = EState.Normal;
        }
        
        SetAnimatorState(ANIMATOR_DISCOUNT, (int)m_State);
    }

    private void ShowTag(ETagState aTag)
    {
        // Any tag other than MostPopular and BestValue is shown as None.
        switch (aTag)
        {
            case ETagState.MostPopular:
                m_Tag = ETagState.MostPopular;
                break;
            case ETagState.BestValue:
                m_Tag = ETagState.BestValue;
                break;                
            default:
                m_Tag = ETagState.None;
                break;
        }
        
        SetAnimatorState(ANIMATOR_TAG, (int)m_Tag);
    }

    private void SetAnimatorState(string aParam, int aValue)
    {
        if (m_Animator.isInitialized)
        {
            m_Animator.SetInteger(aParam, aValue);
        }
    }
}
