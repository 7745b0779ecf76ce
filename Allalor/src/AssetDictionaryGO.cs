/*
 * Serializable pair tying a string key to a GameObject, set in the Inspector.
 */
using UnityEngine;

[System.Serializable]
public class AssetDictionaryGO
{
    #region Fields

    public string m_Key;
    public GameObject m_GameObject;

    #endregion

}
