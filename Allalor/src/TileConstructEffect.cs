/// <summary>
/// Effect over a node while it is built or cleaned, tinted with the energy's colour.
/// </summary>
public class TileConstructEffect : TintedEffect
{
}
