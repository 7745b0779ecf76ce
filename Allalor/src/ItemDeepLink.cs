/*
 * Fills a reward card for one item and drives its Animator through two integer parameters, Type
 * and Rarity. Setup sets the rarity first, then sorts the item by category. A lootbox gets the
 * lootbox layout; anything else gets the shared item layout with resource, currency, equipment or
 * blueprint details. The last type and rarity are stored so OnEnable can push them back into the
 * animator.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using allalor.localization.driver;
using allalor.common.patterns;

public class ItemDeepLink : MonoBehaviour
{
    /// <summary>
    /// Values go to the animator's Type parameter as integers, from Item = 0 to Currency = 5, so
    /// reordering changes the numbers the animator receives.
    /// </summary>
    public enum EDescType
    {
        Item = 0,
        Resource,
        Lootbox,
        Agent,
        Reputation,
        Currency
    }

    [SerializeField]    private Animator             m_Animator;
    
    [Header("Item")]
    [SerializeField]    private RawImage             m_ItemIcon;
    [SerializeField]    private Image                m_ItemCategoryIcon;
    [SerializeField]    private TextMeshProUGUI      m_PowerAmountText;
    [SerializeField]    private TextMeshProUGUI      m_ItemQuantityText;
    [SerializeField]    private TextMeshProUGUI      m_ItemName;
    [SerializeField]    private StatsDisplayer       m_StatsDisplayer;

    [Header("Lootbox")]
    [SerializeField]    private RawImage             m_LootboxIcon;
    [SerializeField]    private TextMeshProUGUI      m_LootboxName;
    [SerializeField]    private TextMeshProUGUI      m_LootboxQuantity;
    
    private             EDescType                    m_DescType;
    private             ERarity                      m_Rarity;


    /// <summary>
    /// Pushes the stored values again so a card re-enabled after Setup shows the same layout and
    /// rarity.
    /// </summary>
    private void OnEnable ()
    {
        SetAnimRarity( m_Rarity );
        SetAnimType( m_DescType );
    }

    public void Setup ( TItem aItem, int aQuantity )
    {
        SetAnimRarity( aItem.Rarity );

        // Lootbox and resource are tested by exact equality, while currency, equipment and
        // blueprint are tested as flags. A combined category therefore falls through to the flag
        // checks.
        if ( aItem.Category == EItemCategory.Lootbox )
        {
            SetAnimType( EDescType.Lootbox );
            m_LootboxName.text = Singleton<LocalizationDriver>.Instance.GetString( ELocSections.content, aItem.Name );
            m_LootboxIcon.texture = AssetDictionaryUtil.GetBigRewardTexture( aItem.AssetDictKey );
            SetQuantity( m_LootboxQuantity, aQuantity );
        }
        else
        {
            // Every non-lootbox item shows its quantity on the item layout's text.
            SetQuantity( m_ItemQuantityText, aQuantity );

            if ( aItem.Category == EItemCategory.Resource )
            {
                m_ItemIcon.texture = AssetDictionaryUtil.GetBigRewardTexture( aItem.AssetDictKey );
                SetAnimType( EDescType.Resource );
            }
            else if ( ( aItem.Category & EItemCategory.Currency ) != 0 )
            {
                m_ItemIcon.texture = AssetDictionaryUtil.GetBigRewardTexture( aItem.AssetDictKey );
                SetAnimType( EDescType.Currency );
            }
            else
            {
                if ( ( aItem.Category & EItemCategory.Equipment ) != 0 )
                {
                    m_ItemIcon.texture = AssetDictionaryUtil.GetBigRewardTexture( aItem.AssetDictKey );
                    // The cast requires an equipment item to be a TCharacteristic; it supplies the
                    // Power total, the name and the stats.
                    TCharacteristic lCT = ( TCharacteristic ) aItem;
                    m_PowerAmountText.text = lCT.GetStatTotalValue( ECharacteristic.Power ).Total.ToString();
                    m_ItemCategoryIcon.sprite = TItem.GetEquipmentCategoryIco( aItem.Category );
                    m_ItemName.text = Singleton<LocalizationDriver>.Instance.GetString( ELocSections.content, lCT.Name );
                    m_StatsDisplayer.Setup( lCT, false );
                }
                else if ( ( aItem.Category & EItemCategory.Blueprint ) != 0 )
                {
                    // A blueprint shows the item its recipe produces: that item's icon, name and
                    // stats, with the displayer's flag set to true.
                    TItem lItemOut = ( ( TBlueprint ) aItem ).GetRecipe().GetTItemOut();
                    m_ItemIcon.texture = AssetDictionaryUtil.GetBlueprintBigReward( lItemOut.AssetDictKey ); 
                    m_ItemName.text = Singleton<LocalizationDriver>.Instance.GetString( ELocSections.content, lItemOut.Name );
                    m_StatsDisplayer.Setup( ( TCharacteristic ) lItemOut, true );
                }

                // Items that are neither equipment nor blueprint still get the Item type and their
                // quantity, but their icon and name are not changed.
                SetAnimType( EDescType.Item );
            }
        }
    }

    /// <summary>
    /// Formats a localized rarity label with the upper-cased rarity name and also updates the
    /// animator's Rarity value.
    /// </summary>
    private void SetRarity ( TextMeshProUGUI aRarityText, ERarity aRarity )
    {
        string lLocTemplate = Singleton<LocalizationDriver>.Instance.GetString( ELocSections.general, "UI_POPUP_LootBoxPreview_Rarity" );
        aRarityText.text = string.Format( lLocTemplate, TItem.GetLocByRarity( aRarity ).ToUpper() );
        
        SetAnimRarity( aRarity );
    }

    private void SetQuantity ( TextMeshProUGUI aQuantityText, int aQuantity )
    {
        string lLocQtyTemplate = Singleton<LocalizationDriver>.Instance.GetString( ELocSections.general, "UI_PREFAB_ItemCard_Quantity" );
        // The quantity passes through SpacedThousandsInteger before it fills the localized
        // template.
        aQuantityText.text = string.Format( lLocQtyTemplate, aQuantity.SpacedThousandsInteger() );
    }

    private void SetAnimType ( EDescType aDescType )
    {
        m_DescType = aDescType;
        m_Animator.SetInteger( "Type", ( int ) aDescType );
    }

    private void SetAnimRarity( ERarity aRarity )
    {
        m_Rarity = aRarity;
        m_Animator.SetInteger( "Rarity", ( int ) aRarity );
    }
    

}
