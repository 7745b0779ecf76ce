using UnityEngine;

/// <summary>
/// What a carousel needs from its elements: placement, depth, visibility and focus refresh.
/// </summary>
public interface ICarouselElement
{
    Transform CacheTransform { get; }

    bool IsVisible { get; }

    int SortIndex { get; set; }

    void InitCarouselElement(BaseCarousel aBaseCarousel);

    string GetElementId();

    void SetPosition(Vector3 aPosition);

    void SetDepth(float aPercent);

    void SetVisible(bool aIsVisible);

    void Refresh();

    void OnElementFocusChange(CarouselElement aCenterElement);
}
