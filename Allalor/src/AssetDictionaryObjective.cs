/*
 * A serializable record linking a string key to a reward sprite and a big reward texture.
 */
using System;
using UnityEngine;

[Serializable]
public class AssetDictionaryObjective
{
    public string m_Key;
    public Sprite m_Reward;
    public Texture m_BigReward;
}
