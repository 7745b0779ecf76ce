/*
 * ScriptableObject holder that lets one AssetDictionaryGeneratedItem be stored as a standalone
 * asset.
 */
using UnityEngine;

public class AssetDictionaryGeneratedItemSO : ScriptableObject
{
    public AssetDictionaryGeneratedItem m_Content;
}
