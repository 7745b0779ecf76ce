/*
 * Defines a tutorial step template that names a carousel, a move duration, a focus type, an item
 * template id and a tutorial element id. CreateData wraps it in a DTutorialFocusCarouselElement
 * whose properties read each value back from the template.
 */
using System;
using Newtonsoft.Json;

[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TTutorialFocusCarouselElement : TTutorialStep
{
    [JsonProperty("carousel")]
    public string Carousel;

    [JsonProperty("moveDuration")]
    public float MoveDuration;

    [JsonProperty("focusType")]
    public ETutorialFocusCarouselType FocusType;

    /// <summary>
    /// Starts as a TemplateId with the enum's default type and an empty Id, so it is not null when
    /// "itemToFocus" is absent.
    /// </summary>
    [JsonProperty("itemToFocus")]
    public TemplateId ItemToFocus = new TemplateId();

    /// <summary>
    /// The JSON key is "tutorialElement", without the Id suffix that the field name carries.
    /// </summary>
    [JsonProperty("tutorialElement")]
    public string TutorialElementId;

    public override ITutorialStep CreateData()
    {
        return new TutorialFocusCarouselElement(new DTutorialFocusCarouselElement(this));
    }
}

[Serializable, JsonObject(MemberSerialization.OptIn)]
public class DTutorialFocusCarouselElement : DTutorialStep
{
    public DTutorialFocusCarouselElement()
    {
    }

    public DTutorialFocusCarouselElement(TTutorialFocusCarouselElement aTemplate) : base(aTemplate)
    {
    }

    public string Carousel => ((TTutorialFocusCarouselElement) Template).Carousel;

    public float MoveDuration => ((TTutorialFocusCarouselElement) Template).MoveDuration;
    
    public ETutorialFocusCarouselType FocusType => ((TTutorialFocusCarouselElement) Template).FocusType;

    public TemplateId ItemToFocus => ((TTutorialFocusCarouselElement) Template).ItemToFocus;

    public string TutorialElementId => ((TTutorialFocusCarouselElement) Template).TutorialElementId;
}
