/*
 * Exposes a serialized Image reference for a crew icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrewIcon : MonoBehaviour
{
    [SerializeField]
    private Image m_Image = null;
    public Image Image { get { return m_Image; } }
}
