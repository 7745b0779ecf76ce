/*
 * A serializable record linking a string key to a small texture and a slice sprite.
 */
using System;
using UnityEngine;

[Serializable]
public class AssetDictionaryMission
{
    public string m_Key;
    public Texture m_Small;
    public Sprite m_Slice;
}
