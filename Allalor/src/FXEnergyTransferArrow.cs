/// <summary>
/// Arrow effect on a tile pointing at the neighbour its energy goes to, in the energy's colour.
/// </summary>
public class FXEnergyTransferArrow : TintedEffect
{
}
