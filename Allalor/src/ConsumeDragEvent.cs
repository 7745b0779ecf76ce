/*
 * Empty begin-drag, drag and end-drag handlers make this object the receiver of drag events, so
 * they stop here rather than reaching parent handlers.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ConsumeDragEvent : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public void OnBeginDrag(PointerEventData aEventData)
    {
        //Do nothing.
    }

    public void OnDrag(PointerEventData aEventData)
    {
        //Do nothing.
    }

    public void OnEndDrag(PointerEventData aEventData)
    {
        //Do nothing.
    }
}
