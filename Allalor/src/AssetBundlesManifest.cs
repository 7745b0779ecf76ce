using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The asset bundle each file of the game was packed in (AssetBundleManager.m_AssetBundleManifest).
/// </summary>
public class AssetBundlesManifest : ScriptableObject
{
    public List<AssetBundlesManifestList> m_AssetBundles = new List<AssetBundlesManifestList>();
}
