/*
 * A serializable record linking a string key to a big texture, Spine skeleton data and a material.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;
using Spine.Unity;

[Serializable]
public class AssetDictionaryNpc
{
    public string m_Key;
    public Texture m_Big;
    public SkeletonDataAsset m_SkeletonData;
    public Material m_Material;
}
