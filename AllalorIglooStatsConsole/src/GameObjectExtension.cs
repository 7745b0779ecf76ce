using UnityEngine;

namespace Allalor.Igloo.StatsConsole {
    public static class GameObjectExtension {
        // Allow a component to affect all of his children layer too
        public static void SetLayerOnChildrenExt(this GameObject aTarget, int aLayerValue, bool aSetOnSelfToo = true) {
            // Delegates to the Transform version so the recursion lives in one place.
            aTarget.transform.SetLayerOnChildrenExt(aLayerValue, aSetOnSelfToo);
        }
    }
}
