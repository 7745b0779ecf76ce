using UnityEngine;

namespace Allalor.Igloo.StatsConsole {
    public static class TransformExtension {
        // Allow a component to affect all of his children layer too
        public static void SetLayerOnChildrenExt(this Transform aTarget, int aLayerValue, bool aSetOnSelfToo = true) {
            // When false, only descendants change and the root keeps its own layer.
            if (aSetOnSelfToo) {
                aTarget.gameObject.layer = aLayerValue;
            }

            // Enumerating a Transform yields its direct children; the recursive call always sets
            // the layer on each child, so the whole subtree changes.
            foreach (Transform transform in aTarget) {
                SetLayerOnChildrenExt(transform, aLayerValue, true);
            }
        }
    }
}
