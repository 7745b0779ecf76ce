// Stand-in for UnityEngine.EventSystems' base behaviours (the Unity engine is not rebuilt here).
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }

        public bool IsDestroyed() { return m_Destroyed; }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
    }
}
