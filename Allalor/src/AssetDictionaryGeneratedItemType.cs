/// <summary>
/// The kind of asset an AssetDictionaryGeneratedItem holds, which tells which of its fields is set.
/// </summary>
public enum AssetDictionaryGeneratedItemType
{
    GameObject,
    Texture,
    Sprite,
    AudioMixer,
    SkeletonData,
    Material,
    SoundBank,
    AbstractManager
}
