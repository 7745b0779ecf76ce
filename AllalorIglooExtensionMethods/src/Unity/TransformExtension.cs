/*
 * Recursive Transform helpers for setting a layer on a whole hierarchy, reparenting, and finding a
 * descendant by name. The LayerMask and layer-name overloads convert their input to a layer index
 * and delegate to the int overload, which walks the children depth-first.
 */
using Allalor.Igloo.ExtensionMethods.Dotnet;

namespace Allalor.Igloo.ExtensionMethods.Unity
{
    public static class TransformExtension
    {
        /// <summary>
        /// LayerMask.value is a bitmask, not a layer index. The mask of layer 3 is 8, so the index
        /// of its highest set bit is used as the layer.
        /// </summary>
        public static void SetLayerOnChildrenExt(this UnityEngine.Transform aTarget, UnityEngine.LayerMask aLayerMask, bool aSetOnSelfToo = true)
            => aTarget.SetLayerOnChildrenExt(LayerIndexFromMask(aLayerMask.value), aSetOnSelfToo);

        private static int LayerIndexFromMask(int aMask)
        {
            uint mask = (uint)aMask;
            int index = 0;
            // Zero and one both give 0, and when several bits are set only the highest counts:
            // 0b1010 gives 3.
            while (mask > 1) { mask >>= 1; index++; }
            return index;
        }

        /// <summary>
        /// NameToLayer returns -1 for an unknown name, and that value is passed on unchanged.
        /// </summary>
        public static void SetLayerOnChildrenExt(this UnityEngine.Transform aTarget, string aLayerName, bool aSetOnSelfToo = true)
            => aTarget.SetLayerOnChildrenExt(UnityEngine.LayerMask.NameToLayer(aLayerName), aSetOnSelfToo);

        public static void SetLayerOnChildrenExt(this UnityEngine.Transform aTarget, int aLayerValue, bool aSetOnSelfToo = true)
        {
            if (aSetOnSelfToo) aTarget.gameObject.layer = aLayerValue;

            // Iterate over target children
            foreach (UnityEngine.Transform childTransform in aTarget)
            {
                // Children are always set, whatever aSetOnSelfToo says for the root.
                childTransform.SetLayerOnChildrenExt(aLayerValue, true);
            }
        }
        
        public static void ChangeParentExt(this UnityEngine.Transform aTarget, UnityEngine.GameObject aParent, bool aWorldPositionStays = true)
            => aTarget.ChangeParentExt(aParent.transform, aWorldPositionStays);

        public static void ChangeParentExt(this UnityEngine.Transform aTarget, UnityEngine.Transform aParent, bool aWorldPositionStays = true)
            => aTarget.SetParent(aParent, aWorldPositionStays);

        public static UnityEngine.Transform FindChildByNameExt(this UnityEngine.Transform aTarget, string aName)
        {
            // Pre-order search with exact string equality: the target itself is checked first, and
            // the first match in child order is returned.
            if (aTarget.name == aName) return aTarget;

            foreach (UnityEngine.Transform childTransform in aTarget)
            {
                var result = childTransform.FindChildByNameExt(aName);
                if (result != null) return result;
            }
            
            return null;
        }
    }
}
