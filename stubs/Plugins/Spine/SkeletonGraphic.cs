// Stand-in for Spine's SkeletonGraphic (Spine.Unity, the uGUI renderer of a Spine skeleton; not
// rebuilt here): a Graphic that keeps the skeleton data asset and material set on it and, on
// Initialize, takes that asset as its current skeleton. Nothing is drawn.
using UnityEngine.UI;

namespace Spine.Unity
{
    public class SkeletonGraphic : MaskableGraphic
    {
        public SkeletonDataAsset skeletonDataAsset;

        /// <summary>The data asset the skeleton was last built from (null before Initialize).</summary>
        public SkeletonDataAsset InitializedDataAsset { get; private set; }

        /// <summary>Builds the skeleton from skeletonDataAsset; with aOverwrite an existing one is replaced.</summary>
        public void Initialize(bool aOverwrite)
        {
            if (InitializedDataAsset != null && !aOverwrite)
            {
                return;
            }
            InitializedDataAsset = skeletonDataAsset;
        }
    }
}
