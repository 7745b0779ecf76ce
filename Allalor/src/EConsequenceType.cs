/// <summary>
/// What a failed mission choice costs: None, the shuttle's energy, or the race's reputation.
/// </summary>
public enum EConsequenceType
{
    None,
    Energy,
    Reputation
}
