/*
 * Builds asset keys by appending a fixed suffix to a base key, then passes them to
 * Manager.AssetDictionary, which must be registered before any call. For example,
 * GetCardSprite("X") looks up X_Card, which loads the Resources path
 * Generated/AssetDictionary/Content/X_Card. What comes back on a miss depends on the manager's
 * typed getter: a placeholder for sprites, textures, game objects and materials, and null for
 * skeleton data, sound banks and managers.
 */
using UnityEngine;
using Spine.Unity;
using UnityEngine.Audio;

public static class AssetDictionaryUtil
{
    /// <summary>
    /// Each suffix is appended as written, leading underscore included. Changing one changes which
    /// generated asset every getter that uses it loads.
    /// </summary>
    private const string CARD = "_Card";
    private const string REWARD = "_Reward";
    private const string BIGREWARD = "_BigReward";
    private const string BLUEPRINT_CARD = "_BlueprintCard";
    private const string BLUEPRINT_REWARD = "_BlueprintReward";
    private const string BLUEPRINT_BIGREWARD = "_BlueprintBigReward";
    private const string SMALL = "_Small";
    private const string SLICE = "_Slice";
    private const string BIG = "_Big";
    private const string FULL = "_Full";
    private const string SKELETON_DATA = "_SkeletonData";
    private const string SPACEMAP = "_SpaceMap";
    private const string INSPECT = "_Inspect";
    private const string UI_GRID = "_UIGrid";
    private const string GRID_3D = "_3dGrid";
    private const string BACKGROUND_BIG = "_BackgroundBig";
    private const string BACKGROUND_SMALL = "_BackgroundSmall";
    private const string SPRITE = "_Sprite";
    private const string TEXTURE = "_Texture";
    private const string GAMEOBJECT = "_GameObject";
    private const string MATERIAL = "_Material";
    private const string SOUNDBANK = "_SoundBank";
    private const string ABSTRACT_MANAGER = "_AbstractManager";

    public static Sprite GetSprite(string aAssetDictKey)
    {
        // A null base key still produces _Sprite through string concatenation. The manager's
        // empty-key check therefore never sees null from these helpers, and the lookup runs on the
        // bare suffix.
        return Manager.AssetDictionary.GetSpriteByKey(aAssetDictKey + SPRITE);
    }

    public static Texture GetTexture(string aAssetDictKey)
    {
        return Manager.AssetDictionary.GetTextureByKey(aAssetDictKey + TEXTURE);
    }

    public static GameObject GetGameObject(string aAssetDictKey)
    {
        return Manager.AssetDictionary.GetGameObjectByKey(aAssetDictKey + GAMEOBJECT);
    }

    public static Sprite GetCardSprite(string aAssetDictKey)
    {
        return Manager.AssetDictionary.GetSpriteByKey(aAssetDictKey + CARD);
    }

    public static Sprite GetRewardSprite(string aAssetDictKey)
    {
        return Manager.AssetDictionary.GetSpriteByKey(aAssetDictKey + REWARD);
    }

    /// <summary>
    /// On a miss this returns the manager's placeholder texture, not null.
    /// </summary>
    public static Texture GetBigRewardTexture(string aAssetDictKey)
    {
        return Manager.AssetDictionary.GetTextureByKey(aAssetDictKey + BIGREWARD);
    }

    /// <summary>
    /// The blueprint variants use their own suffixes, kept apart from the plain card and reward
    /// keys.
    /// </summary>
    public static Sprite GetBlueprintCard(string aAssetDictKey)
    {
        return Manager.AssetDictionary.GetSpriteByKey(aAssetDictKey + BLUEPRINT_CARD);
    }

    public static Sprite GetBlueprintReward(string aAssetDictKey)
    {
        return Manager.AssetDictionary.GetSpriteByKey(aAssetDictKey + BLUEPRINT_REWARD);
    }

    public static Texture GetBlueprintBigReward(string aAssetDictKey)
    {
        return Manager.AssetDictionary.GetTextureByKey(aAssetDictKey + BLUEPRINT_BIGREWARD);
    }

    /// <summary>
    /// The UI grid comes back as a sprite, while GetGrid3D below looks up a texture under a
    /// different suffix.
    /// </summary>
    public static Sprite GetUIGrid(string aAssetDictKey)
    {
        return Manager.AssetDictionary.GetSpriteByKey(aAssetDictKey + UI_GRID);
    }

    public static Sprite GetSlice(string aAssetDictKey)
    {
        return Manager.AssetDictionary.GetSpriteByKey(aAssetDictKey + SLICE);
    }

    public static Texture GetGrid3D(string aAssetDictKey)
    {
        return Manager.AssetDictionary.GetTextureByKey(aAssetDictKey + GRID_3D);
    }

    public static Texture GetBackgroundBig(string aAssetDictKey)
    {
        return Manager.AssetDictionary.GetTextureByKey(aAssetDictKey + BACKGROUND_BIG);
    }

    public static Texture GetBackgroundSmall(string aAssetDictKey)
    {
        return Manager.AssetDictionary.GetTextureByKey(aAssetDictKey + BACKGROUND_SMALL);
    }
    
    public static Texture GetSmallTexture(string aAssetDictKey)
    {
        return Manager.AssetDictionary.GetTextureByKey(aAssetDictKey + SMALL);
    }
    
    public static Texture GetBigTexture(string aAssetDictKey)
    {
        return Manager.AssetDictionary.GetTextureByKey(aAssetDictKey + BIG);
    }
    
    public static Texture GetFullTexture(string aAssetDictKey)
    {
        return Manager.AssetDictionary.GetTextureByKey(aAssetDictKey + FULL);
    }

    public static GameObject GetInspectGameObject(string aAssetDictKey)
    {
        // Both GameObject helpers fall back to the manager's placeholder GameObject when the asset
        // is missing.
        return Manager.AssetDictionary.GetGameObjectByKey(aAssetDictKey + INSPECT);
    }

    public static GameObject GetSpaceMapGameObject(string aAssetDictKey)
    {
        return Manager.AssetDictionary.GetGameObjectByKey(aAssetDictKey + SPACEMAP);
    }

    public static SkeletonDataAsset GetSkeletonData(string aAssetDictKey)
    {
        // Can return null, unlike the sprite, texture, GameObject and material helpers.
        return Manager.AssetDictionary.GetSkeletonDataByKey(aAssetDictKey + SKELETON_DATA);
    }

    public static Material GetMaterial(string aAssetDictKey)
    {
        return Manager.AssetDictionary.GetMaterialByKey(aAssetDictKey + MATERIAL);
    }

    public static AudioController GetSoundBank(string aAssetDictKey)
    {
        // Returns null when the stored content is not an AudioController.
        return Manager.AssetDictionary.GetSoundBankByKey(aAssetDictKey + SOUNDBANK);
    }

    public static AbstractManager GetAbstractManager(string aAssetDictKey)
    {
        // Returns null when the stored content is not an AbstractManager, so callers need to check
        // before using it.
        return Manager.AssetDictionary.GetAbstractManagerByKey(aAssetDictKey + ABSTRACT_MANAGER);
    }
}
