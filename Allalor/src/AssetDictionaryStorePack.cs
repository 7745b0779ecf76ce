/*
 * A serializable record linking a string key to card and reward sprites, two textures and a
 * material.
 */
using System;
using UnityEngine;

[Serializable]
public class AssetDictionaryStorePack
{
    public string m_Key;
    public Sprite m_Card;
    public Texture m_Big;
    public Sprite m_Reward;
    public Texture m_BigReward;
    public Material m_Material;
}
