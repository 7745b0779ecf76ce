/*
 * Shows the pending deep-link reward and grants it on confirm. Setup reads the reward template and
 * quantity from Manager.DeepLinkManager. It spawns a race button for reputation rewards or an item
 * card for anything else, and picks animated or static character art. Confirming grants the reward
 * through a broadcast command chosen by the template kind, then clears the deep-link state and
 * defers to the base popup.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using TMPro;

public class DeepLinkPopup : BasePopup
{

    [SerializeField]    private Transform            m_ItemDeepLinkContainer;
    [SerializeField]    private ItemDeepLink         m_ItemDeepLinkPrefab;
    [SerializeField]    private ButtonRace           m_ButtonRacePrefab;
    [SerializeField]    private RawImage             m_RawImgRaceBody;
    [SerializeField]    private SkeletonGraphic      m_SpineRaceBody;
    /// <summary>
    /// One key serves the skeleton data, its material and the fallback big texture.
    /// </summary>
    [SerializeField]    private string               m_SpineAssetDictKey;

    private ItemDeepLink m_ItemDeepLink;
    private ButtonRace m_ButtonRace;
    /// <summary>
    /// Kept from Setup so BtnConfirm_OnClick grants the same kind of reward that was shown.
    /// </summary>
    private TItem m_ItemTemplate;


    // Public:
    // ================================================
    public override void Setup ( object aInfo )
    {
        // Any info that is not a PopupConfig reaches the base as null.
        base.Setup( aInfo as PopupConfig );
        m_ItemTemplate = Manager.DeepLinkManager.GetRewardTemplate();
        if ( m_ItemTemplate is TReputation lTReputation )
        {
            // The race button only displays the reward: it receives the deep-link quantity as a
            // custom amount and is then disabled.
            m_ButtonRace = Instantiate( m_ButtonRacePrefab, m_ItemDeepLinkContainer );
            m_ButtonRace.CustomQuantity = Manager.DeepLinkManager.GetRewardQuantity();
            m_ButtonRace.Setup( 
                Manager.Race.GetRace( lTReputation.RaceId.Id ), 
                ButtonRace.EName.Name, 
                ButtonRace.EQty.CustomQty, 
                ButtonRace.EState.Normal, 
                ButtonRace.EIsReputation.Yes );
            m_ButtonRace.DisableButton();
        }
        else
        {
            m_ItemDeepLink = Instantiate( m_ItemDeepLinkPrefab, m_ItemDeepLinkContainer );
            m_ItemDeepLink.Setup( Manager.DeepLinkManager.GetRewardTemplate(), Manager.DeepLinkManager.GetRewardQuantity() );
        }

        // The animated body is used only when the profile asks for animated characters and
        // skeleton data exists for the key. Otherwise the raw image shows the big texture for that
        // same key.
        if ( Manager.Profile.UseCharactersAnimated && AssetDictionaryUtil.GetSkeletonData( m_SpineAssetDictKey ) )
        {
            m_SpineRaceBody.gameObject.SetActive( true );
            m_RawImgRaceBody.gameObject.SetActive( false );
            m_SpineRaceBody.skeletonDataAsset = AssetDictionaryUtil.GetSkeletonData( m_SpineAssetDictKey );
            m_SpineRaceBody.material = AssetDictionaryUtil.GetMaterial( m_SpineAssetDictKey );
            m_SpineRaceBody.Initialize( true );
        }
        else
        {
            m_SpineRaceBody.gameObject.SetActive( false );
            m_RawImgRaceBody.gameObject.SetActive( true );
            m_RawImgRaceBody.texture = AssetDictionaryUtil.GetBigTexture( m_SpineAssetDictKey );
        }
    }

    public override void BtnConfirm_OnClick ()
    {
        // The lootbox flag is tested before the reputation type, so a template matching both is
        // opened as a loot box.
        if ( ( m_ItemTemplate.Category & EItemCategory.Lootbox ) != 0 )
        {
            TLootBox lLootboxTemplate = m_ItemTemplate as TLootBox;
            // Loot is rolled with the template's own m_RewardQuantity, not the deep-link quantity.
            System.Collections.Generic.List<TLootBox.LootResult> lLootResult =
                lLootboxTemplate.CreateLoot
                (
                    lLootboxTemplate.m_RewardQuantity,
                    "DeepLink Popup",
                    "DeepLink: Loot box reward"
                );

            LootBoxScreen.SScreenConfig lScreenConfig;
            // Closing the loot box screen leads to BlackMarketScreen.
            lScreenConfig.m_ScreenToGoWhenClosed = EScreen.BlackMarketScreen;
            lScreenConfig.m_LootBoxTemplate = lLootboxTemplate;
            lScreenConfig.m_LootResults = lLootResult;

            Manager.CDCore.BroadcastCommand( CDDispatchId.SCREEN_OPEN, EScreen.LootBoxScreen, lScreenConfig );
        }
        else if ( m_ItemTemplate is TReputation )
        {
            Manager.CDCore.BroadcastCommand( CDDispatchId.RACE_REPUTATION_CHANGE, ( ( TReputation ) m_ItemTemplate ).RaceId.Id, Manager.DeepLinkManager.GetRewardQuantity() );
        }
        else
        {
            // Items are granted from GetRewardItem rather than from the cached template.
            Manager.CDCore.BroadcastCommand( CDDispatchId.ITEM_ADD, new DispatchAddItemContent(
                                                                                         Manager.DeepLinkManager.GetRewardItem(), 
                                                                                         Manager.DeepLinkManager.GetRewardQuantity(), 
                                                                                         EventReasons.Deeplink,
                                                                                         "DeepLink Popup",
                                                                                         "Get the reward from de DeepLink feature." ) );
        }

        // Clearing comes after the grant because each branch above still reads the quantity or
        // item from the manager.
        Manager.DeepLinkManager.Clear();

        base.BtnConfirm_OnClick();
    }
}
