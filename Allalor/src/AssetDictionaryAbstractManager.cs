/*
 * A serializable pair of a string key and an AbstractManager reference.
 */
using System;

[Serializable]
public class AssetDictionaryAbstractManager
{
    public string m_Key;
    public AbstractManager m_AbstractManager;
}
