using UnityEngine;

namespace Allalor.Igloo.ExtensionMethods.Unity
{
    public static class MonoBehaviourExtension
    {
        /// <summary>
        /// Because Unity is bad and retarted and all we love it: when MonoBehaviours are destroyed, they are simply not null.
        /// So here we are (use MonoBehaviour functions such as OnDestroy to test for Monobehaviours destroy).
        /// </summary>
        public static bool IsDestroyedExt(this MonoBehaviour aTarget) => (aTarget == null || aTarget.Equals(null));
    }
}
