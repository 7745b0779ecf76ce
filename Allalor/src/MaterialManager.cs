using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out one shared copy per source material, so every renderer using it draws with the same
/// instance, and one copy per source material and energy, tinted with that energy's colour.
/// </summary>
public class MaterialManager : AbstractManager
{
    /// <summary>
    /// Tint of each energy, indexed by EEnergyTypeUI.
    /// </summary>
    [SerializeField]
    private List<Color> m_EnergyColors = new List<Color>();

    private readonly Dictionary<Material, Material> m_SharedMaterials = new Dictionary<Material, Material>();
    private readonly Dictionary<KeyValuePair<EEnergyTypeUI, Material>, Material> m_EnergyMaterials = new Dictionary<KeyValuePair<EEnergyTypeUI, Material>, Material>();

    public override void Register()
    {
        Manager.Material = this;
        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, gameObject.name);
    }

    public override IEnumerator Init()
    {
        yield return base.Init();

        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, "MaterialManager");
    }

    /// <summary>
    /// Null for a null source.
    /// </summary>
    public Material GetSharedMaterial(Material aMaterial)
    {
        if (aMaterial == null)
        {
            return null;
        }

        Material l_Shared;
        if (!m_SharedMaterials.TryGetValue(aMaterial, out l_Shared) || l_Shared == null)
        {
            l_Shared = new Material(aMaterial);
            l_Shared.name = aMaterial.name + "_Shared";
            m_SharedMaterials[aMaterial] = l_Shared;
        }
        return l_Shared;
    }

    /// <summary>
    /// An energy without a configured colour keeps the source colour.
    /// </summary>
    public Material GetEnergySharedMaterial(EEnergyTypeUI aEnergy, Material aMaterial)
    {
        if (aMaterial == null)
        {
            return null;
        }

        KeyValuePair<EEnergyTypeUI, Material> l_Key = new KeyValuePair<EEnergyTypeUI, Material>(aEnergy, aMaterial);
        Material l_Shared;
        if (!m_EnergyMaterials.TryGetValue(l_Key, out l_Shared) || l_Shared == null)
        {
            l_Shared = new Material(aMaterial);
            l_Shared.name = aMaterial.name + "_" + aEnergy;
            if ((int)aEnergy < m_EnergyColors.Count)
            {
                l_Shared.color = m_EnergyColors[(int)aEnergy];
            }
            m_EnergyMaterials[l_Key] = l_Shared;
        }
        return l_Shared;
    }
}
