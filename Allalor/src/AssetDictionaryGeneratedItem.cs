/*
 * Wraps one Unity asset of one of several supported kinds in a serializable item that records
 * which kind it holds. Each constructor stores its argument in the matching field and sets m_Type,
 * so every other field keeps its default. GetContent switches on m_Type to hand back that one
 * field as a UnityEngine.Object. Key reuses that object's name as the lookup key.
 */
using UnityEngine;
using UnityEngine.Audio;
using Spine.Unity;
[System.Serializable]
public class AssetDictionaryGeneratedItem
{
	#region Fields
	[SerializeField]
	private GameObject m_GameObject;

	[SerializeField]
	private Texture m_Texture;

	[SerializeField]
	private Sprite m_Sprite;

	[SerializeField]
	private AudioMixer m_AudioMixer;

	[SerializeField]
	private SkeletonDataAsset m_SkeletonData;

	[SerializeField]
	private Material m_Material;

	[SerializeField]
	private AudioController m_SoundBank;

	[SerializeField]
	private AbstractManager m_AbstractManager;

	/// <summary>
	/// Selects which field GetContent returns; only the constructors set it, and each sets it to
	/// the kind of the field it filled.
	/// </summary>
	[SerializeField]
	private AssetDictionaryGeneratedItemType m_Type;
	#endregion

	#region ...tors
	public AssetDictionaryGeneratedItem(GameObject aGameObject)
	{
		m_GameObject = aGameObject;
		m_Type = AssetDictionaryGeneratedItemType.GameObject;
	}

	public AssetDictionaryGeneratedItem(Texture aTexture)
	{
		m_Texture = aTexture;
		m_Type = AssetDictionaryGeneratedItemType.Texture;
	}

	public AssetDictionaryGeneratedItem(Sprite aSprite)
	{
		m_Sprite = aSprite;
		m_Type = AssetDictionaryGeneratedItemType.Sprite;
	}

	public AssetDictionaryGeneratedItem(AudioMixer aAudioMixer)
	{
		m_AudioMixer = aAudioMixer;
		m_Type = AssetDictionaryGeneratedItemType.AudioMixer;
	}

	public AssetDictionaryGeneratedItem(SkeletonDataAsset aSkeletonData)
	{
		m_SkeletonData = aSkeletonData;
		m_Type = AssetDictionaryGeneratedItemType.SkeletonData;
	}

	public AssetDictionaryGeneratedItem(Material aMaterial)
	{
		m_Material = aMaterial;
		m_Type = AssetDictionaryGeneratedItemType.Material;
	}

	public AssetDictionaryGeneratedItem(AudioController aSoundBank)
	{
		m_SoundBank = aSoundBank;
		m_Type = AssetDictionaryGeneratedItemType.SoundBank;
	}

	public AssetDictionaryGeneratedItem(AbstractManager aAbstractManager)
	{
		m_AbstractManager = aAbstractManager;
		m_Type = AssetDictionaryGeneratedItemType.AbstractManager;
	}

	#endregion

	/// <summary>
	/// The key is the asset's own name, so two items whose assets share a name yield the same key;
	/// if GetContent returns null, reading the name raises an exception.
	/// </summary>
	public string Key
	{
		get
		{
			return GetContent().name;
		}
	}

	public Object GetContent()
	{
		switch (m_Type)
		{
		case AssetDictionaryGeneratedItemType.GameObject:
			return m_GameObject;
		case AssetDictionaryGeneratedItemType.Texture:
			return m_Texture;
		case AssetDictionaryGeneratedItemType.Sprite:
			return m_Sprite;
        case AssetDictionaryGeneratedItemType.AudioMixer:
            return m_AudioMixer;
        case AssetDictionaryGeneratedItemType.SkeletonData:
            return m_SkeletonData;
        case AssetDictionaryGeneratedItemType.Material:
            return m_Material;
        case AssetDictionaryGeneratedItemType.SoundBank:
            return m_SoundBank;
        case AssetDictionaryGeneratedItemType.AbstractManager:
            return m_AbstractManager;
		// Reached only for an m_Type value that has no case above, such as an integer cast to the
		// enum; it logs the value and returns null.
		default:
			Debug.LogError("Unsupported asset type :: " + m_Type);
			return null;
		}
	}
}
