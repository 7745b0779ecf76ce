/*
 * Serializable pair tying a string key to an AudioMixer asset, set in the Inspector.
 */
using UnityEngine;
using UnityEngine.Audio;

[System.Serializable]
public class AssetDictionaryAudioMixer
{
    #region Fields

    public string m_Key;
    public AudioMixer m_AudioMixerObject;
    #endregion

}
