/// <summary>
/// Marketing tag shown on a black market offer.
/// </summary>
public enum ETagState
{
    None,
    BestValue,
    MostPopular
}
