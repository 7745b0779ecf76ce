// Stand-in for Spine's SkeletonDataAsset (Spine.Unity, the Spine runtime plug-in; not rebuilt
// here): the skeleton data asset of an animated character, held by the asset dictionary. It
// carries no skeleton: a renderer stand-in only needs the asset itself.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject
    {
    }
}
