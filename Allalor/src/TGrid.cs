using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// A district of Alpha: its layout (Nodes[x][y] holds a ConfigNodeType, 0 for no cell), its state
/// in a new game and its prices.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TGrid : TBase
{
    [JsonProperty("State")]
    public Grid.EState State;

    [JsonProperty("Nodes")]
    public int[][] Nodes = new int[0][];

    /// <summary>
    /// Price of the district in hard currency.
    /// </summary>
    [JsonProperty("Price")]
    public TemplateItemLot Price = new TemplateItemLot();

    /// <summary>
    /// Price of the district in soft currency.
    /// </summary>
    [JsonProperty("SecondPrice")]
    public TemplateItemLot SecondPrice = new TemplateItemLot();

    /// <summary>
    /// Price of cleaning one space waste node.
    /// </summary>
    [JsonProperty("WasteCleanPrice")]
    public List<TemplateItemLot> WasteCleanPrice = new List<TemplateItemLot>();

    [JsonProperty("DistrictBackground")]
    public string DistrictBackgroundKey = string.Empty;

    public TGrid()
    {
    }

    public Texture DistrictBackground
    {
        get { return AssetDictionaryUtil.GetTexture(DistrictBackgroundKey); }
    }
}
