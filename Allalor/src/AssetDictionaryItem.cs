/*
 * A serializable record linking a string key to card, reward and blueprint sprites and three
 * textures.
 */
using System;
using UnityEngine;

[Serializable]
public class AssetDictionaryItem
{
    public string m_Key;
    public Sprite m_Card;
    public Sprite m_Reward;
    public Texture m_BigReward;
    public Sprite m_BlueprintCard;
    public Sprite m_BlueprintReward;
    public Texture m_BlueprintBigReward;
    public Texture m_Full;
}
