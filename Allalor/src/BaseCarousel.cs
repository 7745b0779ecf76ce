/*
 * Abstract contract between a carousel and its elements. Elements ask whether they are at the
 * center, request focus on themselves and listen for focus changes, while concrete subclasses
 * decide how elements are indexed and moved.
 */
using System;
using UnityEngine.EventSystems;

public abstract class BaseCarousel : UIBehaviour
{
    public abstract bool UseRecycling { get; }
    
    public abstract CarouselElement FindElementById(string aId);
    public abstract CarouselElement FindElement(Predicate<CarouselElement> aPredicate);
    public abstract void FocusOnElement(CarouselElement aElement, float aDuration = 0, Action aOnMoveFinished = null);
    public abstract bool IsCenterElement(CarouselElement aElement);
    public abstract int GetElementIndex(CarouselElement aElement);
    public abstract int GetCenterElementIndex();
    public abstract int GetCenterElementPosition();
    /// <summary>
    /// Plain delegate field that CarouselElement subscribes to in SetupSelectionButton and
    /// unsubscribes from in OnDestroy.
    /// </summary>
    public Action<CarouselElement> OnElementFocusChange;
}
