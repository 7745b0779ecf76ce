/// <summary>
/// Carousel of a black market tab's offers; a concrete closed type, so it can be a component.
/// </summary>
public class BlackMarketCarousel : CarouselGeneric<BlackMarketPanel>
{
}
