/// <summary>
/// How TutorialFocusCarouselElement finds the element to center: by item template id or by the
/// tutorial element id it carries.
/// </summary>
public enum ETutorialFocusCarouselType
{
    ItemTemplate,
    TutorialElement
}
