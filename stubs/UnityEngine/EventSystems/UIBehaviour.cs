// Stand-in for UnityEngine.EventSystems' base behaviours (the Unity engine is not rebuilt here).
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        public virtual bool IsActive() { return isActiveAndEnabled; }

        public bool IsDestroyed() { return m_Destroyed; }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
    }
}
