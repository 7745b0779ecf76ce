/*
 * Pairs the shuttle template with the shuttle data it creates. TShuttle adds a type, a repair
 * factor and a model name to a characteristic template, and GenerateData builds a DShuttle. The
 * DShuttle constructor names the shuttle uniquely against the inventory, starts it full of energy
 * in the alpha sub-zone, and appends one agent slot per crew member. Type and repair factor are
 * read from the template on each access rather than stored.
 */
using System;
using System.Collections.Generic;
using allalor.common.patterns;
using allalor.localization.driver;
using Newtonsoft.Json;
using TypeReferences;
using UnityEngine;

#region Template Shuttle
/// <summary>
/// Shuttle Template
/// </summary>
[Serializable]
[JsonObjectAttribute(MemberSerialization.OptIn)]
public class TShuttle : TCharacteristic {
   #region Variables

    [JsonProperty("ShuttleType")]
    public EShuttleType ShuttleType;

    [JsonProperty("RepairFactor")]
    public float RepairFactor;

    [JsonProperty("ModelSpaceMap")]
    public string ModelSpaceMap;

   #endregion

   #region Functions

    /// <summary>
    /// Replaces the characteristic default set by the base constructor; the data's own class type
    /// is read after this.
    /// </summary>
    public TShuttle() : base() {
        ClassTypeReference = typeof(Shuttle);
    }

    public override DItem GenerateData() {
        return new DShuttle(this);
    }

    public string ShuttleTypeLoc {
        get {
            return GetShuttleLoc();
        }
    }

    /// <summary>
    /// None yields empty text without a log. Any other unlisted value logs a warning and also
    /// yields empty text.
    /// </summary>
    private string GetShuttleLoc() {
        switch(ShuttleType) {
            case EShuttleType.Interceptor:    return LocalizationDriver.Instance.GetString(ELocSections.content, "Shuttle_Type_Interceptor");
            case EShuttleType.Corvette:       return LocalizationDriver.Instance.GetString(ELocSections.content, "Shuttle_Type_Corvette");
            case EShuttleType.Juggernaut:     return LocalizationDriver.Instance.GetString(ELocSections.content, "Shuttle_Type_Juggernaut");
            case EShuttleType.None: return string.Empty;
            default:
                Debug.LogWarning("No shuttle type setted on "+Id);
                return string.Empty;
        }
    }
   #endregion
}
#endregion Template Shuttle

#region Data Shuttle
/// <summary>
/// Shuttle Data
/// </summary>
[Beebyte.Obfuscator.Skip]
public class DShuttle : DCharacteristic {
    #region Variables

    [JsonProperty("energy")]
    public float Energy;

    [JsonProperty("maxenergy")]
    public float MaxEnergy;

    [JsonProperty("itemslotcount")]
    public int ShuttleItemSlotCount;

    [JsonProperty("travelling")]
    public bool IsTravelling;

    [JsonProperty("subZoneId")]
    public string SubZoneId;

    #endregion Variables

    #region Functions

    public DShuttle() : base() { }

    public DShuttle(TShuttle aTemplate) : base(aTemplate) {
        // A candidate name that matches a same-type shuttle in the inventory becomes base name
        // plus a counter, and the scan restarts (i = -1 becomes 0). Example: existing "X" and "X
        // 0" make "X" collide, then "X 0" collide, and "X 1" is accepted. The first suffix is
        // therefore 0.
        string lBaseName = LocalizationDriver.Instance.GetString(ELocSections.content, aTemplate.Name);
        string lNewName = lBaseName;
        List<BaseItem> lAllShuttles = Manager.Inventory.TryGetItems(EItemCategory.Shuttle);
        int count = 0;
        for(int i = 0; i < lAllShuttles.Count; ++i) {
            Shuttle shuttle = lAllShuttles[i] as Shuttle;
            if(shuttle.ShuttleType == aTemplate.ShuttleType && string.Equals(shuttle.ShuttleName, lNewName)) {
                lNewName = lBaseName + " " + count;
                ++count;
                i = -1;
            }
        }
        Name = lNewName;

        // The Energy stat total is truncated to int before storage, so any fraction is dropped.
        MaxEnergy = (int)aTemplate.GetBaseStatValue(ECharacteristic.Energy).Total;
        Energy = MaxEnergy;
        SubZoneId = SpaceMapManager.ALPHA_ID;

        int lBaseCrewSize = (int)aTemplate.GetBaseStatValue(ECharacteristic.CrewSize).Total;
        int lBonusCrewSize = (int)aTemplate.GetBonusStatValue(ECharacteristic.CrewSize).Total;
        // The count is taken before crew slots are appended, so it covers only slots present after
        // the base constructor. Agent slots follow from that index on.
        ShuttleItemSlotCount = Slots.Count;
        for (int i = 0; i < lBaseCrewSize + lBonusCrewSize; ++i) {
            Slots.Add(new EquipableSlot(EItemCategory.Agent));
        }
    }

    #endregion

    public EShuttleType ShuttleType {
        get { return ((TShuttle)Template).ShuttleType; }
    }
    public float RepairFactor {
        get { return ((TShuttle)Template).RepairFactor; }
    }

    /// <summary>
    /// Recomputed on each read, truncating base and bonus separately. It can therefore differ from
    /// the number of agent slots made at construction.
    /// </summary>
    public int CrewSize {
        get {
            int lBaseShuttleCrewSize = (int)GetBaseStatValue(ECharacteristic.CrewSize);
            int lBonusShuttleCrewSize = (int)GetBonusStatValue(ECharacteristic.CrewSize);
            return lBaseShuttleCrewSize + lBonusShuttleCrewSize;
        }
    }
}
#endregion Data Shuttle
