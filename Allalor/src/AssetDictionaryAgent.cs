/*
 * A serializable record linking a string key to sprites, textures, Spine skeleton data and a
 * material.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;
using Spine.Unity;

[Serializable]
public class AssetDictionaryAgent
{
    public string m_Key;
    public Sprite m_Card;
    public Texture m_Big;
    public Texture m_Full;
    public Sprite m_Reward;
    public Texture m_BigReward;
    public SkeletonDataAsset m_SkeletonData;
    public Material m_Material;
}
