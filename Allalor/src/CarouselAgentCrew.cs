/// <summary>
/// Carousel of the agents the crew screen can pick; a concrete closed type, so it can be a
/// component.
/// </summary>
public class CarouselAgentCrew : DataDrivenCarousel<PanelAgentCrew, PanelAgentCrewData>
{
}
