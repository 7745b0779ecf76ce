/// <summary>
/// Data holder for a crew panel element; its shuttle is set only by the constructor.
/// </summary>
public class PanelCrewElementData
{
    public PanelCrewElementData(Shuttle aShuttle)
    {
        Shuttle = aShuttle;
    }

    public Shuttle Shuttle { get; private set; }
}
