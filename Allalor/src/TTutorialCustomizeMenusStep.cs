/*
 * Defines a tutorial step template for menu setup. It holds three Custom flags, a main-menu
 * visibility flag, a quick-access menu config and an inventory bar state. CreateData wraps it in a
 * DTutorialCustomizeMenusStep that exposes each value by casting Template back to this type.
 */
using System;
using Newtonsoft.Json;

[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TTutorialCustomizeMenusStep : TTutorialStep
{
    [JsonProperty("customQaMenu")]
    public bool CustomQuickAccesMenu;

    [JsonProperty("customInventoryBar")]
    public bool CustomInventoryBar;

    [JsonProperty("customMainMenu")]
    public bool CustomMainMenu;

    [JsonProperty("mainMenuVisible")]
    public bool MainMenuVisible;

    /// <summary>
    /// Starts as a new config, so the property is never null when the JSON omits "qaMenuConfig".
    /// </summary>
    [JsonProperty("qaMenuConfig")]
    public QuickAccessMenuConfig QuickAccessMenuConfig = new QuickAccessMenuConfig();

    /// <summary>
    /// Falls back to Closed when "inventoryBarState" is absent from the data.
    /// </summary>
    [JsonProperty("inventoryBarState")]
    public EInventoryBarState InventoryBarState = EInventoryBarState.Closed;

    public override ITutorialStep CreateData()
    {
        return new TutorialCustomizeMenusStep(new DTutorialCustomizeMenusStep(this));
    }
}

[Serializable, JsonObject(MemberSerialization.OptIn)]
public class DTutorialCustomizeMenusStep : DTutorialStep
{
    public DTutorialCustomizeMenusStep()
    {
    }

    public DTutorialCustomizeMenusStep(TTutorialCustomizeMenusStep aTemplate) : base(aTemplate)
    {
    }

    public bool CustomQuickAccesMenu => ((TTutorialCustomizeMenusStep) Template).CustomQuickAccesMenu;

    public QuickAccessMenuConfig QuickAccessMenuConfig => ((TTutorialCustomizeMenusStep) Template).QuickAccessMenuConfig;

    public bool CustomInventoryBar => ((TTutorialCustomizeMenusStep) Template).CustomInventoryBar;

    public EInventoryBarState InventoryBarState => ((TTutorialCustomizeMenusStep) Template).InventoryBarState;

    public bool CustomMainMenu => ((TTutorialCustomizeMenusStep) Template).CustomMainMenu;

    /// <summary>
    /// This property is named MainMenuState but returns the template's MainMenuVisible flag, which
    /// is read from the "mainMenuVisible" key.
    /// </summary>
    public bool MainMenuState => ((TTutorialCustomizeMenusStep) Template).MainMenuVisible;
}
