/*
 * Caches a MonoBehaviour's gameObject, transform and RectTransform lookups in fields, filling each
 * one on first access and clearing all three in OnDestroy.
 */
using UnityEngine;

namespace Allalor.Igloo.CheatManager.MonoExtention
{
    public abstract class UnityBehaviour : MonoBehaviour
    {
        protected UnityBehaviour()
        { }

        private GameObject m_CurrentGameObject;

        private Transform m_Transform;

        private RectTransform m_RectTransform;

        /// <summary>
        /// The new keyword hides the base property, so the cache is used only when the member is
        /// reached through a reference typed as UnityBehaviour.
        /// </summary>
        public new GameObject gameObject
        {
            get
            {
                if (m_CurrentGameObject == null)
                {
                    m_CurrentGameObject = base.gameObject;
                }

                return m_CurrentGameObject;
            }
        }

        public new Transform transform
        {
            get
            {
                if (m_Transform == null)
                {
                    m_Transform = base.transform;
                }

                return m_Transform;
            }
        }

        public RectTransform rectTransform
        {
            get
            {
                // The ?? operator tests for a real null reference instead of using Unity's
                // overloaded ==, unlike the two properties above.
                return m_RectTransform ?? (m_RectTransform = GetComponent<RectTransform>());
            }
        }

        protected void OnDestroy()
        {
            m_CurrentGameObject = null;

            m_Transform = null;

            m_RectTransform = null;
        }
    }
}
