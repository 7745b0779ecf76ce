/*
 * A ScriptableObject wrapper that lets an AssetDictionaryData be saved and edited as a Unity
 * asset.
 */
using UnityEngine;
using UnityEngine.Audio;
using Spine.Unity;

public class AssetDictionarySO : ScriptableObject {

    public AssetDictionaryData m_AssetDictionaryData;

}
