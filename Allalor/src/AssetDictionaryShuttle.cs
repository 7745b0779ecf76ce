/*
 * A serializable record linking a string key to card and reward sprites, big and full textures,
 * and two GameObjects.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;
using Spine.Unity;

[Serializable]
public class AssetDictionaryShuttle
{
    public string m_Key;
    public Sprite m_Card;
    public Texture m_Big;
    public Texture m_Full;
    public Sprite m_Reward;
    public GameObject m_SpaceMap;
    public GameObject m_Inspect;
}
