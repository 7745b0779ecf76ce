/*
 * A serializable record linking a string key to card, reward and blueprint sprites and a space map
 * GameObject.
 */
using System;
using UnityEngine;

[Serializable]
public class AssetDictionaryProbe
{
    public string m_Key;
    public Sprite m_Card;
    public Sprite m_Reward;
    public Sprite m_BlueprintCard;
    public Sprite m_BlueprintReward;
    public GameObject m_SpaceMap;
}
