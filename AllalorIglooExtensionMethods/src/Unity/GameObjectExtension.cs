using System;
using UnityEngine;

namespace Allalor.Igloo.ExtensionMethods.Unity
{
    public static class GameObjectExtension
    {
        public static T AddComponentIfMissingExt<T>(this GameObject aGo) where T : Component
        {
            T currentComponent = aGo.GetComponent<T>();
            // Unity's overloaded null check treats a missing or destroyed component as null,
            // so a new one is added in that case.
            if (currentComponent == null) currentComponent = aGo.AddComponent<T>();

            return currentComponent;
        }

        public static void SetLayerOnChildrenExt(this GameObject aTarget, LayerMask aLayerMask, bool aSetOnSelfToo = true)
            => aTarget.transform.SetLayerOnChildrenExt(aLayerMask, aSetOnSelfToo);

        public static void SetLayerOnChildrenExt(this GameObject aTarget, string aLayerName, bool aSetOnSelfToo = true)
            => aTarget.transform.SetLayerOnChildrenExt(aLayerName, aSetOnSelfToo);

        public static void SetLayerOnChildrenExt(this GameObject aTarget, int aLayerValue, bool aSetOnSelfToo = true)
            => aTarget.transform.SetLayerOnChildrenExt(aLayerValue, aSetOnSelfToo);

        /// <summary>
        /// Works depth-first and pre-order, so a parent is always visited before its children.
        /// </summary>
        public static void DoActionOnChildrenExt(this GameObject aTarget, Action<GameObject> aAction, bool aActionOnSelf = true)
        {
            // aActionOnSelf only affects the root. The recursive call uses the default, so every
            // descendant always gets the action.
            if (aActionOnSelf) aAction(aTarget);

            // Iterate over target children
            foreach (Transform childTransform in aTarget.transform)
            {
                // If aAction reparents or destroys children, the transform collection changes
                // while it is being enumerated.
                childTransform.gameObject.DoActionOnChildrenExt(aAction);
            }
        }
        
        public static void ChangeParentExt(this GameObject aTarget, Transform aParent, bool aWorldPositionStays = true)
            => aTarget.transform.ChangeParentExt(aParent, aWorldPositionStays);

        /// <summary>
        /// Throws NullReferenceException when aParent is null. Pass a null Transform to unparent
        /// instead.
        /// </summary>
        public static void ChangeParentExt(this GameObject aTarget, GameObject aParent, bool aWorldPositionStays = true)
            => aTarget.transform.ChangeParentExt(aParent.transform, aWorldPositionStays);
        
        /// <summary>
        /// Because Unity is trash and bad and all we love it:  when GameObject are destroyed, they are simply not null.
        /// So here we are (use MonoBehaviour functions such as OnDestroy to test for GameObject destroy).
        /// </summary>
        public static bool IsDestroyedExt(this GameObject aTarget) => (aTarget == null || aTarget.Equals(null));
    }
}
