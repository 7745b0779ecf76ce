/// <summary>
/// Scrolls a carousel registered as a tutorial element so that one of its items is in focus, and
/// finishes when the scroll ends. Execute looks up the carousel by Data.Carousel. If the carousel
/// is not registered yet, OnReport waits for a TUTORIAL_ELEMENT_ADDED report with that id and then
/// does the same work. CenterOnItem picks the item either by template id or by a predicate that
/// looks for a matching tutorial element on the item, and hands OnMoveFinished to the carousel as
/// the callback that completes the step.
/// </summary>
public class TutorialFocusCarouselElement : TutorialStep<DTutorialFocusCarouselElement>
{
    #region CONSTRUCTORS
    public TutorialFocusCarouselElement(DTutorialFocusCarouselElement aData) : base(aData)
    {
    }
    #endregion

    #region METHODS
    public override void Execute()
    {
        base.Execute();

        TutorialElement associatedTutorialElement = Manager.Tutorial.GetTutorialElement(Data.Carousel);

        // A missing element is not treated as an error: the step stays open and the
        // TUTORIAL_ELEMENT_ADDED branch in OnReport starts the scroll once the carousel registers.
        if (associatedTutorialElement == null)
            return;

        // An element registered under this id that is not a carousel cannot be scrolled, so the
        // step finishes at once instead of waiting.
        if (!(associatedTutorialElement is TutorialElementCarousel))
        {
            NotifyCurrentStepFinished();
            return;
        }

        CenterOnItem((TutorialElementCarousel)associatedTutorialElement);
    }

    public override void OnReport(CDDispatch aCDDispatch)
    {
        base.OnReport(aCDDispatch);

        CDDispatchId dispatchId = aCDDispatch.m_DispatchID;
        if (dispatchId == CDDispatchId.TUTORIAL_ELEMENT_ADDED)
        {
            string elementId = (string)aCDDispatch.m_Params[0];

            // Reports for other element ids are ignored, and the element is looked up again rather
            // than taken from the dispatch parameters.
            if (elementId == m_Data.Carousel)
            {
                TutorialElement tutorialElement = Manager.Tutorial.GetTutorialElement(Data.Carousel);
                if (tutorialElement is TutorialElementCarousel)
                {
                    CenterOnItem((TutorialElementCarousel)tutorialElement);
                }
            }
        }
    }

    private void CenterOnItem(TutorialElementCarousel aTutoElementCarousel)
    {
        BaseCarousel carousel = aTutoElementCarousel.Carousel;

        CarouselElement focusedCarouselElement = null;

        switch (m_Data.FocusType)
        {
            case ETutorialFocusCarouselType.ItemTemplate:
                focusedCarouselElement = carousel.FindElementById(m_Data.ItemToFocus.Id);
                break;
            case ETutorialFocusCarouselType.TutorialElement:
                focusedCarouselElement = carousel.FindElement(ContainsTutorialIdPredicate);
                break;
        }

        // The step does not finish here; completion comes through OnMoveFinished once the carousel
        // has moved over Data.MoveDuration.
        carousel.FocusOnElement(focusedCarouselElement, m_Data.MoveDuration, OnMoveFinished);
    }

    private void OnMoveFinished()
    {
        NotifyCurrentStepFinished();
    }

    /// <summary>
    /// Matches when the element's own TutorialElement has Data.TutorialElementId, or failing that
    /// the first one found by GetComponentInChildren does; a null element never matches.
    /// </summary>
    private bool ContainsTutorialIdPredicate(CarouselElement aCarouselElement)
    {
        if (aCarouselElement != null)
        {
            // Retrieve a TutorialElement directly from the carousel element
            TutorialElement tutorialElement = aCarouselElement.GetComponent<TutorialElement>();

            if (tutorialElement != null && tutorialElement.Id == m_Data.TutorialElementId)
            {
                return true;
            }
            else
            {
                // If it's not found, it might be an OnDemand CarouselItem
                // So, we will search for the first TutorialElement available in its children
                tutorialElement = aCarouselElement.GetComponentInChildren<TutorialElement>();

                if (tutorialElement != null && tutorialElement.Id == m_Data.TutorialElementId)
                {
                    return true;
                }
            }
        }

        return false;
    }
    #endregion
}
