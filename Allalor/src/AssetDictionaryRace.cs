/*
 * A serializable record linking a string key to big and background textures, a grid texture and
 * grid sprite, a reward sprite, Spine skeleton data and a material.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;
using Spine.Unity;

[Serializable]
public class AssetDictionaryRace
{
    public string m_Key;
    public Texture m_Big;
    public Texture m_BackgroundBig;
    public Texture m_BackgroundSmall;
    public Texture m_3dGrid;
    public Sprite m_UIGrid;
    public Sprite m_Reward;
    public SkeletonDataAsset m_SkeletonData;
    public Material m_Material;
}
