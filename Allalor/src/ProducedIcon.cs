/*
 * Poolable UI icon with a main image and an optional shadow image; the pool assigns its
 * PoolObject, and returning to the pool clears the main sprite and tint.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProducedIcon : MonoBehaviour, IPoolable
{
    #region integrity

    #region unity editor fields

    [SerializeField]
    private Image m_Image;
    [SerializeField]
    private Image m_ImageShadow;

    #endregion

    #region editor write

    private PoolObject m_PoolObject;
    public int GridIndex
    {
        get;
        set;
    }

    #endregion
    #endregion

    #region Properties

    public PoolObject PoolObject
    {
        get
        {
            return m_PoolObject;
        }
        set
        {
            m_PoolObject = value;
        }
    }

    #endregion

    public void SetSprite(Sprite aSprite, Sprite aShadowSprite)
    {
        m_Image.sprite = aSprite;

        // The shadow image is optional on the prefab, so a missing reference is skipped rather
        // than failing.
        if (m_ImageShadow != null)
        {
            m_ImageShadow.sprite = aShadowSprite;
        }
    }

    #region IPoolable

    public void OnExitPool()
    {
    }

    public void OnEnterPool()
    {
        // Only the main image is reset; the shadow keeps its sprite until the next SetSprite call.
        m_Image.sprite = null;
        m_Image.color = Color.white;
    }

    #endregion
}
