/*
 * A variant of the shared material swap that asks the material manager for a material tied to an
 * energy type, and setting EnergyType re-applies it immediately. Its Awake applies the material
 * only when the execute-on-awake flag is set; otherwise nothing is applied until EnergyType is
 * set.
 */
using UnityEngine;

public class UseEnergySharedMaterial : UseSharedMaterial
{
    // --------------------------------------------------------------------------------------------
    // Serializable properties.
    // --------------------------------------------------------------------------------------------
    [SerializeField] private EEnergyTypeUI m_EnergyTypeUI;
    [SerializeField] protected bool m_ExecuteOnAwake;


    // --------------------------------------------------------------------------------------------
    // Public methods.
    // --------------------------------------------------------------------------------------------
    public EEnergyTypeUI EnergyType
    {
        get { return m_EnergyTypeUI; }
        set 
        {
            m_EnergyTypeUI = value;
            // Refresh reads the new type through GetSharedMaterial, so the field must be stored
            // first.
            Refresh();
        }
    }

    // --------------------------------------------------------------------------------------------
    // Private methods.
    // --------------------------------------------------------------------------------------------
    protected override void Awake()
    {
        if (m_ExecuteOnAwake)
        {
            base.Awake();
        }
    }


    /// <summary>
    /// Overrides the lookup that Refresh uses, passing the energy type along with the base
    /// material.
    /// </summary>
    protected override Material GetSharedMaterial()
    {
        return Manager.Material.GetEnergySharedMaterial(m_EnergyTypeUI, m_Material);
    }
}
