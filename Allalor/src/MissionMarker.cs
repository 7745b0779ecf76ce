using UnityEngine;

/// <summary>
/// A mission on the space map. Tapping it is handled by the SpaceMapController; a tutorial id
/// makes it a 3D tutorial element (a tutorial click taps it).
/// </summary>
public class MissionMarker : MonoBehaviour
{
    private TutorialElement3D m_TutorialElement;

    public DMission Data { get; set; }

    public string TutorialId
    {
        get { return m_TutorialElement != null ? m_TutorialElement.Id : string.Empty; }
        set
        {
            if (m_TutorialElement == null)
            {
                m_TutorialElement = gameObject.AddComponent<TutorialElement3D>();
            }
            m_TutorialElement.Id = value;
        }
    }
}
