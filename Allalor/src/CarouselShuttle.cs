/*
 * Carousel of shuttle cards whose elements expose the shuttle they show. AddShuttle instantiates a
 * hangar panel from a prefab, displays the shuttle and appends it. RemoveShuttle finds the first
 * element whose shuttle has the same unique id, detaches and hides it, and drops it from the list.
 */
using UnityEngine;

public class CarouselElementShuttle : CarouselElement
{
    protected Shuttle m_Shuttle;

    public Shuttle Shuttle { get { return m_Shuttle; } }
}

public class CarouselShuttle : CarouselGeneric<CarouselElementShuttle>
{
    public void AddShuttle(Shuttle aShuttle, PanelShuttleHangar aPanelShuttlePrefab)
    {
        PanelShuttleHangar panel = GameObject.Instantiate(aPanelShuttlePrefab);
        panel.Display(aShuttle);
        AddElement(panel);
    }

    public void RemoveShuttle(Shuttle aShuttle)
    {
        for (int index = 0; index < ElementList.Count; index++)
        {
            if (ElementList[index].Shuttle != null && ElementList[index].Shuttle.UniqueId == aShuttle.UniqueId)
            {
                ElementList[index].transform.SetParent(null);
                ElementList[index].gameObject.SetActive(false);
                ElementList.RemoveAt(index);
                return;
            }
        }
    }
}
