/*
 * Serializable pair tying a string key to a Texture, set in the Inspector.
 */
using UnityEngine;

[System.Serializable]
public class AssetDictionaryTexture
{
    #region Fields
    
    public string m_Key;
    public Texture m_Texture;
    #endregion
    
}
