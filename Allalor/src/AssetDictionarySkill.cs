/*
 * A serializable record linking a string key to one sprite.
 */
using System;
using UnityEngine;

[Serializable]
public class AssetDictionarySkill
{
    public string m_Key;
    public Sprite m_Sprite;
}
