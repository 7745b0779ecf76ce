using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The factory's rule of a full slot list, through the factory screen as the scene holds it: its
/// construction slots come from the profile, each craft takes a free one, and with none free the
/// craft button crafts nothing.
/// </summary>
public class FactorySlotsTests
{
    [Fact]
    public void CraftingTakesTheProfilesFreeSlotsThenIsRefused()
    {
        World.Boot();
        // With the starting copy and alloy: three copies of a consumed blueprint (one stays listed
        // once both slots run), and its ingredients for three crafts, so only the slots can refuse
        // the third.
        World.Give("BLUEPRINT_Gear006", 2);
        World.Give("RESOURCE_Alloy", 2);
        // The pools' prefabs and the screen's links to its carousel and tab, as the scene sets them.
        World.Link(Manager.Pool, "m_Pools", new List<PoolManager.PoolSettings>
        {
            new PoolManager.PoolSettings { m_Id = PoolObjectId.PanelContructionSlot, m_Prefab = Ui.Build<PanelConstructionSlot>() },
            new PoolManager.PoolSettings { m_Id = PoolObjectId.InventoryIcon, m_Prefab = Ui.Build<PanelResourceContent>() },
        });
        FactoryScreen l_Screen = Ui.Screen<FactoryScreen>(EScreen.FactoryScreen);
        ItemCarousel l_Carousel = l_Screen.GetComponentInChildren<ItemCarousel>(true);
        World.Link(l_Screen.GetComponentInChildren<FactoryCarouselSorter>(true), "m_Carousel", l_Carousel);
        PanelItemContent l_Card = Ui.Build<PanelItemContent>();
        foreach (Button l_Button in l_Card.GetComponentsInChildren<Button>(true))
        {
            l_Button.targetGraphic = l_Button.gameObject.AddComponent<Image>();
        }
        World.Link(l_Carousel, "m_ElementPrefab", l_Card);
        AllalorToggle l_Toggle = Ui.Build<AllalorToggle>();
        l_Toggle.OnToggleValueChanged.AddListener(l_Screen.BtnTabToggle_OnValueChange);
        object l_Tab = new FactoryScreen.TabData();
        World.Link(l_Tab, "m_Toggle", l_Toggle);
        World.Link(l_Tab, "m_AllowedCategory", EItemCategory.AgentGear);
        World.Link(l_Screen, "m_TabDatas", new[] { (FactoryScreen.TabData)l_Tab });

        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.FactoryScreen);
        EngineLoop.Run(2);

        // The profile's slots, from the factory config: two open (free), the third to buy.
        Assert.Equal(TemplateConfig.FactoryConfig.LevelData.Select(aX => aX.State), Manager.Profile.ConstructionSlotsData);
        PanelConstructionSlot[] l_Slots = l_Screen.transform.Find("m_ConstructionSlotContainer").GetComponentsInChildren<PanelConstructionSlot>(true);
        Assert.Equal(new[] { EConstructionSlotState.Empty, EConstructionSlotState.Empty, EConstructionSlotState.Upgrade }, l_Slots.Select(aX => aX.CurrentState));

        TransactionButton l_Craft = l_Screen.transform.Find("m_BtnCraft").GetComponent<TransactionButton>();
        l_Craft.OnButtonClicked();
        Assert.Equal(4, World.Qty("RESOURCE_Alloy"));
        Assert.Equal(2, World.Qty("BLUEPRINT_Gear006"));
        Assert.Equal(EConstructionSlotState.Crafting, l_Slots[0].CurrentState);
        Assert.Same(World.Find<FactoryProductionAction>(), l_Slots[0].Production);
        Assert.True(l_Craft.Button.interactable);

        // The second craft takes the last free slot: the button is refused and a click crafts nothing.
        l_Craft.OnButtonClicked();
        Assert.Equal(EConstructionSlotState.Crafting, l_Slots[1].CurrentState);
        Assert.False(l_Craft.Button.interactable);
        l_Craft.OnButtonClicked();
        Assert.Equal(2, World.Qty("RESOURCE_Alloy"));
        Assert.Equal(1, World.Qty("BLUEPRINT_Gear006"));
        Assert.Equal(2, Manager.TimedAction.FindAll(aX => aX is FactoryProductionAction).Count);

        // Buying the third slot frees it in the profile and on the screen.
        Manager.CDCore.BroadcastCommand(CDDispatchId.FACTORY_UPGRADE, 2);
        Assert.Equal(EConstructionSlotState.Available, Manager.Profile.ConstructionSlotsData[2]);
        Assert.Equal(EConstructionSlotState.Empty, l_Slots[2].CurrentState);
        Assert.True(l_Craft.Button.interactable);
    }
}
