/*
 * Carousel element bound to a typed data object, which it hides by moving off screen instead of
 * disabling its content.
 */
using UnityEngine;

public class CarouselElementGeneric<D> : CarouselElement
    where D : CarouselElementData
{
    protected D m_Data;

    public D Data => m_Data;

    public virtual void SetData(D aData)
    {
        m_Data = aData;
    }

    protected override void Show()
    {
        m_Animator.enabled = true;
        RefreshCarouselElementSelectButton();
    }

    /// <summary>
    /// Moves the world X position to -2000 and keeps Y and Z. Show does not move it back, so the
    /// caller must reposition it with SetPosition.
    /// </summary>
    protected override void Hide()
    {
        m_Animator.enabled = false;

        float vHidePositionX = -2000f;
        
        Transform vTransform = CacheTransform;

        CacheTransform.position = new Vector3(vHidePositionX, vTransform.position.y, vTransform.position.z);
    }
}
