/*
 * Keeps one static instance per subclass type T and offers three ways to reach it: read it as it
 * is, search the scene for it, or create a GameObject that carries it. An object is registered
 * either in Awake or in InstanceOrFind, and Init is called when it is registered. Awake removes
 * later components of the same type, and OnDestroy clears the slot only for the registered object.
 */
using UnityEngine;

namespace Allalor.Igloo.CheatManager.MonoExtention
{
    public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        protected MonoSingleton() { }

        protected abstract void Init();

        private static T m_Instance;

        #region Public

        public static T Instance
        {
            get
            {
                // Unity's overloaded == treats a destroyed object as null, so this also logs after
                // the instance has been destroyed, and then returns null without searching.
                if (m_Instance == null)
                {
                    Debug.LogError(string.Format("The MonoSingleton '{0}' was not found in the scene.", typeof(T).Name));
                }

                return m_Instance;
            }
        }

        public static T InstanceOrFind
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = FindObjectOfType(typeof(T)) as T;
                    if (m_Instance != null)
                    {
                        // When this object's Awake runs later, m_Instance already equals it, so
                        // neither Awake branch fires and Init is not repeated.
                        m_Instance.Init();
                    }
                    else
                    {
                        Debug.LogError(string.Format("The MonoSingleton '{0}' was not found in the scene.", typeof(T).Name));
                    }
                }
                return m_Instance;
            }
        }

        public static T InstanceOrCreate
        {
            get
            {
                if (m_Instance == null)
                {
                    // AddComponent runs Awake, which registers the instance and calls Init.
                    m_Instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    if (m_Instance == null)
                    {
                        Debug.LogError(string.Format("The MonoSingleton '{0}' can't be created.", typeof(T).Name));
                    }
                }

                return m_Instance;
            }
        }

        public static bool IsInstantiated { get { return m_Instance != null; } }

        #endregion

        private void Awake()
        {
            if (m_Instance == null)
            {
                m_Instance = this as T;

                m_Instance.Init();
            }
            else if (m_Instance != this as T)
            {
                // Only the duplicate component is destroyed; its GameObject and any other
                // components on it remain.
                DestroyImmediate(this);
                return;
            }
        }

        protected void OnDestroy()
        {
            if (m_Instance == this as T)
            {
                m_Instance = null;
            }
        }
    }
}
