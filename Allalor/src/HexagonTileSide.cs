using UnityEngine;

/// <summary>
/// One side of a hexagon tile: a wall when closed, an opening towards a neighbour of the same
/// cluster when open, with corner pieces (and their low-detail versions) that the tile hides
/// between two open sides. Its renderers take the energy's shared material.
/// </summary>
public class HexagonTileSide : MonoBehaviour
{
    [SerializeField] private GameObject m_ClosedSide;
    [SerializeField] private GameObject m_OpenedSide;
    [SerializeField] private GameObject m_LeftOpenCorner;
    [SerializeField] private GameObject m_RightOpenCorner;
    [SerializeField] private GameObject m_LeftOpenCornerLOD;
    [SerializeField] private GameObject m_RightOpenCornerLOD;
    [SerializeField] private UseEnergySharedMaterial[] m_EnergyMaterials = new UseEnergySharedMaterial[0];

    public bool Opened { get; set; }

    public bool NextToNeedTile { get; set; }

    /// <summary>
    /// Shows the wall or the opening, with both corners of an opening visible (the tile then
    /// hides the corners it shares with the next open side).
    /// </summary>
    public void UpdateDisplay()
    {
        SetActive(m_ClosedSide, !Opened);
        SetActive(m_OpenedSide, Opened);
        SetLeftOpenCornerVisible(Opened);
        SetRightOpenCornerVisible(Opened);
        SetLeftOpenCornerLODVisible(false);
        SetRightOpenCornerLODVisible(false);
    }

    public void SetLeftOpenCornerVisible(bool aVisible)
    {
        SetActive(m_LeftOpenCorner, aVisible);
    }

    public void SetRightOpenCornerVisible(bool aVisible)
    {
        SetActive(m_RightOpenCorner, aVisible);
    }

    public void SetLeftOpenCornerLODVisible(bool aVisible)
    {
        SetActive(m_LeftOpenCornerLOD, aVisible);
    }

    public void SetRightOpenCornerLODVisible(bool aVisible)
    {
        SetActive(m_RightOpenCornerLOD, aVisible);
    }

    public void UpdateEnergyMaterials(EEnergyTypeUI aEnergyType)
    {
        for (int i = 0; i < m_EnergyMaterials.Length; i++)
        {
            m_EnergyMaterials[i].EnergyType = aEnergyType;
        }
    }

    private static void SetActive(GameObject aObject, bool aActive)
    {
        if (aObject != null)
        {
            aObject.SetActive(aActive);
        }
    }
}
