/*
 * Generic carousel of plain CarouselElement views, declared as a receiver of Unity drag events.
 */
using UnityEngine.EventSystems;

public class SimpleCarousel : CarouselGeneric<CarouselElement>, IBeginDragHandler, IEndDragHandler, IDragHandler, IInitializePotentialDragHandler
{

}
