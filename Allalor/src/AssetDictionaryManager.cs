/*
 * Turns string keys into Unity assets stored as generated ScriptableObject items under Resources.
 * Each typed getter goes through GetObjectByKey, which loads the item at ASSET_PATH + key and
 * returns its content, then checks the content's type. The Texture, Sprite, GameObject and
 * Material getters fall back to serialized placeholder assets; the others return null. Nothing is
 * cached here, so every call performs a Resources.Load.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using Spine.Unity;
using System.Collections;

public class AssetDictionaryManager : AbstractManager
{
    /// <summary>
    /// Relative to a Resources folder; key X_Card loads Generated/AssetDictionary/Content/X_Card.
    /// </summary>
    public const string ASSET_PATH = "Generated/AssetDictionary/Content/";

    /// <summary>
    /// Returned when a key is empty, missing or holds a different type; assigned in the Inspector.
    /// </summary>
    [SerializeField] private Texture m_DefaultMissingTexture;
    [SerializeField] private Sprite m_DefaultMissingSprite;
    [SerializeField] private GameObject m_DefaultMissingGO;
    [SerializeField] private Material m_DefaultMissingMaterial;

    public override void Register()
    {
        // AssetDictionaryUtil reaches this instance through Manager.AssetDictionary.
        Manager.AssetDictionary = this;

        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, "AssetDictionaryManager");
    }

    public override IEnumerator Init()
    {
        yield return base.Init();

        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, "AssetDictionaryManager");
    }

    public Texture GetTextureByKey(string aKey)
    {
        Object o = GetObjectByKey(aKey);

        if (o is Texture)
        {
            return (Texture)o;
        }
        
        return m_DefaultMissingTexture;

    }

    public Sprite GetSpriteByKey(string aKey)
    {
        Object o = GetObjectByKey(aKey);

        if (o is Sprite)
        {
            return (Sprite)o;
        }
        
        return m_DefaultMissingSprite;
    }

    public GameObject GetGameObjectByKey(string aKey)
    {
        Object o = GetObjectByKey(aKey);

        if (o is GameObject)
        {
            return (GameObject)o;
        }
        
        return m_DefaultMissingGO;
    }

    /// <summary>
    /// Unlike the getters above, this one and the ones below return null instead of a placeholder.
    /// </summary>
    public AudioMixer GetAudioMixerByKey(string aKey)
    {
        Object o = GetObjectByKey(aKey);

        if (o is AudioMixer)
        {
            return (AudioMixer)o;
        }
        
        return null;
    }

    public SkeletonDataAsset GetSkeletonDataByKey(string aKey)
    {
        Object o = GetObjectByKey(aKey);

        if (o is SkeletonDataAsset)
        {
            return (SkeletonDataAsset)o;
        }

        return null;
    }
    
    public Material GetMaterialByKey(string aKey)
    {
        Object o = GetObjectByKey(aKey);

        if (o is Material)
        {
            return (Material)o;
        }
        
        return m_DefaultMissingMaterial;
    }

    public AudioController GetSoundBankByKey(string aKey)
    {
        Object o = GetObjectByKey(aKey);

        if (o is AudioController)
            return (AudioController)o;
        
        return null;
    }

    public AbstractManager GetAbstractManagerByKey(string aKey)
    {
        Object o = GetObjectByKey(aKey);
        
        if (o is AbstractManager)
            return (AbstractManager)o;
        
        return null;
    }

    private Object GetObjectByKey(string aKey)
    {
        // A null or empty key skips the load and counts as missing.
        if (string.IsNullOrEmpty(aKey))
            return null;

        AssetDictionaryGeneratedItemSO obj = Resources.Load<AssetDictionaryGeneratedItemSO>(ASSET_PATH + aKey);

        if (obj != null)
        {
            return obj.m_Content.GetContent();
        }

        return null;
    }
}
