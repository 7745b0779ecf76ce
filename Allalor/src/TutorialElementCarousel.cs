using UnityEngine;

/// <summary>
/// Elements of type Carousel
/// </summary>
public class TutorialElementCarousel : TutorialElement {

    /// <summary>
    /// Holds only a carousel reference; clicking uses the base Click, which only logs a warning.
    /// </summary>
    [SerializeField]
    BaseCarousel m_Carousel;
    public BaseCarousel Carousel { get { return m_Carousel; } set { m_Carousel = value; } }

}
