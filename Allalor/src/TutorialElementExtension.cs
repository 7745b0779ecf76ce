using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Puts tutorial elements on UI built at run time, so tutorial steps can point at it by id. A
/// button gets a TutorialElementButton (a tutorial click presses it); any other object gets a
/// plain TutorialElement. The id comes from a configured element or is given directly.
/// </summary>
public static class TutorialElementExtension
{
    public static TutorialElement InjectTutorialElement(this Button aButton, TutorialElement aElement)
    {
        return aButton.InjectTutorialElement(aElement.Id);
    }

    public static TutorialElement InjectTutorialElement(this Button aButton, string aId)
    {
        TutorialElementButton element = aButton.gameObject.AddComponent<TutorialElementButton>();
        element.Button = aButton;
        element.Id = aId;
        return element;
    }

    public static TutorialElement InjectTutorialElement(this Transform aTransform, TutorialElement aElement)
    {
        return aTransform.InjectTutorialElement(aElement.Id);
    }

    public static TutorialElement InjectTutorialElement(this Transform aTransform, string aId)
    {
        TutorialElement element = aTransform.gameObject.AddComponent<TutorialElement>();
        element.Id = aId;
        return element;
    }

    /// <summary>
    /// Removes the tutorial elements injected on the object at once (they unregister their ids), so
    /// the same ids can be injected again in the same frame.
    /// </summary>
    public static void RemoveTutorialElements(this GameObject aGameObject)
    {
        TutorialElement[] elements = aGameObject.GetComponents<TutorialElement>();
        for (int i = 0; i < elements.Length; i++)
        {
            Object.DestroyImmediate(elements[i]);
        }
    }
}
