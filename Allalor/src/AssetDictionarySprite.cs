/*
 * Serializable pair tying a string key to a Sprite, set in the Inspector.
 */
using UnityEngine;

[System.Serializable]
public class AssetDictionarySprite
{
    #region Fields

    public string m_Key;
    public Sprite m_Sprite;
    #endregion

}
