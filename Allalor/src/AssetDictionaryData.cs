/*
 * A serializable container with one list of keyed asset records for each content category. The
 * Header attributes only group these lists under labelled sections in the Unity Inspector.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.Audio;
using Spine.Unity;

[Serializable]
public class AssetDictionaryData
{
    [Header("Complexe")]
    public List<AssetDictionaryAgent> m_AgentData;
    public List<AssetDictionaryShuttle> m_ShuttleData;
    public List<AssetDictionaryProbe> m_ProbeData;
    public List<AssetDictionaryRace> m_RaceData;
    public List<AssetDictionarySkill> m_SkillData;

    [Header("Item")]
    public List<AssetDictionaryItem> m_ResourceData;
    public List<AssetDictionaryItem> m_PartData;
    public List<AssetDictionaryItem> m_EquipmentData;

    [Header("Varia")]
    public List<AssetDictionaryStorePack> m_StorePackData;
    public List<AssetDictionaryObjective> m_ObjectiveData;
    public List<AssetDictionaryGO> m_GameObjectData;
    public List<AssetDictionaryTexture> m_TextureData;
    public List<AssetDictionarySprite> m_SpriteData;
    public List<AssetDictionaryAudioMixer> m_AudioMixerData;
    public List<AssetDictionarySoundBank> m_SoundBankData;
    /// <summary>
    /// These entries hold AbstractManager objects instead of art assets.
    /// </summary>
    public List<AssetDictionaryAbstractManager> m_AbstractManagerData;

    [Header("Story")]
    public List<AssetDictionaryNpc> m_NpcData;
    public List<AssetDictionaryMission> m_MissionData;
}
