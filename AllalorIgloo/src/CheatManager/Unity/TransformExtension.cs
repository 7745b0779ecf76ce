using UnityEngine;

namespace Allalor.Igloo.CheatManager.Unity
{
    public static class TransformExtension
    {
        ///<summary>
        /// Set the layer on this transform's children
        ///</summary>
        ///<param name="aTarget">The target transform</param>
        ///<param name="aLayerValue">The layer (integer value)</param>
        public static void SetLayerOnChildrenExt(this Transform aTarget, int aLayerValue, bool aSetOnSelfToo = true)
        {
            // Only the top-level call can skip itself. The recursive calls use the default true,
            // so every descendant is set.
            if (aSetOnSelfToo)
            {
                aTarget.gameObject.layer = aLayerValue;
            }

            foreach (Transform child in aTarget)
            {
                // Depth-first over the whole subtree, not just direct children.
                SetLayerOnChildrenExt(child, aLayerValue);
            }
        }

        /// <summary>
        /// Find the child by name from this transform.
        /// </summary>
        /// <param name="aTarget">The target transform</param>
        /// <param name="aName">The child name (case sensitive)</param>
        public static Transform FindChildByNameExt(this Transform aTarget, string aName)
        {
            // Checks the target itself first and then searches depth-first in child order. Returns
            // the first match, or null if there is none.
            if (aTarget.name == aName)
            {
                return aTarget;
            }

            foreach (Transform child in aTarget)
            {
                Transform result = FindChildByNameExt(child, aName);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }
    }
}
