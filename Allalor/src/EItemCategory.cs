using System;

/// <summary>
/// Item categories as a bit mask: every member has its own value, and the groups (Currency,
/// AgentEquipment, ShuttleEquipment, Equipment) are the union of their members' bits, so
/// (aCategory &amp; EItemCategory.Currency) != 0 is true for both currencies.
/// </summary>
[Flags]
public enum EItemCategory
{
    SoftCurrency        = 1 << 0,
    HardCurrency        = 1 << 1,
    Resource            = 1 << 2,
    Energy              = 1 << 3,
    Race                = 1 << 4,
    Blueprint           = 1 << 5,
    Agent               = 1 << 6,
    Shuttle             = 1 << 7,
    Probe               = 1 << 8,
    Lootbox             = 1 << 9,
    RaceLore            = 1 << 10,
    Reputation          = 1 << 11,
    Artifact            = 1 << 12,
    AgentArmor          = 1 << 13,
    AgentGear           = 1 << 14,
    AgentHelmet         = 1 << 15,
    ShuttleCockpit      = 1 << 16,
    ShuttleEngine       = 1 << 17,
    ShuttleHull         = 1 << 18,

    Currency            = SoftCurrency | HardCurrency,
    AgentEquipment      = AgentArmor | AgentGear | AgentHelmet,
    ShuttleEquipment    = ShuttleCockpit | ShuttleEngine | ShuttleHull,
    Equipment           = AgentEquipment | ShuttleEquipment
}
