/*
 * Serializable inspector record for one screen: where its BaseScreen comes from, its layer, its
 * resource and sound assets, the inventory bar state on open and on close, a localization id and a
 * stackable flag. The record is filled in the inspector and only read through getters.
 */
using System;
using UnityEngine;

[Serializable]
public class ScreenData
{
    [Tooltip("Link if the gameobject isn't in the AssetDictionnary. If so, leave the AssetDictKey empty.")]
    [SerializeField]
    private BaseScreen m_Screen;

    [Tooltip("Fill if the gameobject is in the AssetDictionnary. If so, remove the Screen link.")]
    [SerializeField]
    private string m_AssetDictKey;

    [SerializeField]
    private ELayer m_Layer;

    [SerializeField]
    private ScreenResourcesSO m_Resources;

    [SerializeField]
    private ScreenSoundConfigSO m_SoundConfig;

    [SerializeField]
    private EInventoryBarState m_InventoryBarOnOpenScreen;
    [SerializeField]
    private EInventoryBarState m_InventoryBarOnCloseScreen;

    [SerializeField]
    private string m_LocId;

    [SerializeField]
    private bool m_IsStackable;

    public BaseScreen Screen
    {
        get {
            // A non-empty key wins. The screen is then looked up in the asset dictionary on every
            // read, and the m_Screen link is ignored. Only a null or empty key returns the direct
            // link.
            return string.IsNullOrEmpty(m_AssetDictKey) ? m_Screen : Manager.AssetDictionary.GetGameObjectByKey(m_AssetDictKey).GetComponent<BaseScreen>();
        }
    }

    public ELayer Layer { get { return m_Layer; } }
    public ScreenResourcesSO ScreenResources { get { return m_Resources; } }
    public ScreenSoundConfigSO SoundConfig { get { return m_SoundConfig; } }

    public EInventoryBarState InventoryBarOnOpenScreen { get { return m_InventoryBarOnOpenScreen; } }
    public EInventoryBarState InventoryBarOnCloseScreen { get { return m_InventoryBarOnCloseScreen; } }

    public string LocId { get { return m_LocId; } }

    public bool IsStackable { get { return m_IsStackable; } }
}
