/*
 * Three serializable pairs, each linking an asset bundle name to an asset, scene or variant name,
 * so Unity can store them in serialized fields.
 */
using System;

namespace Allalor.Igloo.AssetBundleUtil
{
    [Serializable]
    public struct AssetBundleAndAssetName
    {
        public string assetName;
        public string bundleName;
    }

    [Serializable]
    public struct AssetBundleAndSceneName
    {
        public string bundleName;
        public string sceneName;
    }

    [Serializable]
    public struct AssetBundleAndVariantName
    {
        public string bundleName;
        public string variantName;
    }
}
