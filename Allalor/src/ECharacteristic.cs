/// <summary>
/// The stats a characteristic container (agent, shuttle, equipment) can carry. AugmentSkill and
/// GiveSkill entries carry a bonus skill rolled from their value.
/// </summary>
public enum ECharacteristic
{
    Power,
    CrewSize,
    Energy,
    EnergyRegenerate,
    EnergySaving,
    Speed,
    Scan,
    AugmentSkill,
    GiveSkill
}
