using UnityEngine;

/// <summary>
/// Tile of a habitat: its ShallowTileOutliner shows the race's energy colour and material, its
/// buildings at the race's level and, while the habitat is being built, the race's picture.
/// </summary>
public class RaceInfoHexagoneTile : BaseHexagoneTile
{
    [SerializeField] private ShallowTileOutliner m_HabitatTile;

    public ShallowTileOutliner HabitatTileInstance { get { return m_HabitatTile; } }

    public Race Race { get; private set; }

    public override void Setup(BaseNodeData aData)
    {
        Race = string.IsNullOrEmpty(aData.Race) ? null : Manager.Race.GetRace(aData.Race);
        base.Setup(aData);
    }

    public override void Refresh()
    {
        if (Race == null || m_HabitatTile == null)
        {
            return;
        }

        EEnergyTypeUI energyType = Race.Energy.EnergyType;
        m_HabitatTile.Color = ColorUtil.GetColor(Race.Energy.Color);
        m_HabitatTile.UpdateEnergyMaterial(energyType);
        m_HabitatTile.SetBuildings(energyType, Race.Data.Level);
        m_HabitatTile.TextureRace = AssetDictionaryUtil.GetGrid3D(Race.Data.AssetDictKey) as Texture2D;
        m_HabitatTile.Refresh();
    }

    /// <summary>
    /// Built: the buildings replace the race's picture.
    /// </summary>
    public override void OnBuilt()
    {
        if (m_HabitatTile != null)
        {
            m_HabitatTile.IsRaceTextureDisplayed = false;
        }
    }
}
