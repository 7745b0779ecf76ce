using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Owns the music and SFX mixers, instantiates the AudioController and sound banks, answers audio
/// command dispatches, and maps 0..1 volume percentages onto mixer decibels.
/// </summary>
public class AudioManager : AbstractManager, ICDCommandListener
{
    #region Fields

    [SerializeField]
    private AudioController m_AudioControllerPrefab;
    [SerializeField]
    private string[] m_SoundBankAssetKeys;

    /// <summary>
    /// Mixer range in decibels for percent mapping: 0 dB is full volume and -40 dB is the lowest
    /// non-muted setting.
    /// </summary>
    public const int MAX_VOLUME = 0;
    public const int MIN_VOLUME = -40;
    /// <summary>
    /// Written only for a percent of exactly 0; the percent getters report 0 for any mixer value at
    /// or below it.
    /// </summary>
    public const int NO_VOLUME = -80; //effectively 0 volume

    /// <summary>
    /// Every mixer must expose a parameter with exactly this name; otherwise Unity's SetFloat and
    /// GetFloat return false and change nothing.
    /// </summary>
    private readonly string m_MixerVolumeId = "Volume";

    [SerializeField]
    private AudioMixer m_AgencySFXMixer;
    [SerializeField]
    private AudioMixer m_GeneralSFXMixer;
    [SerializeField]
    private AudioMixer m_GridViewSFXMixer;
    [SerializeField]
    private AudioMixer m_MissionSFXMixer;
    [SerializeField]
    private AudioMixer m_MusicAudioMixer;
    [SerializeField]
    private AudioMixer m_ShuttleBaySFXMixer;
    [SerializeField]
    private AudioMixer m_SpacemapSFXMixer;
    #endregion

    #region Public Methods

    public override void Register()
    {
        Manager.Audio = this;
        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, "AudioManager");
    }

    public override IEnumerator Init()
    {
        // Start time, logged at the end so the measurement includes the frames spent waiting on
        // sound banks.
        m_TimeInitialze = Time.time;
        Manager.CDCore.Register(this);
        Instantiate(m_AudioControllerPrefab, transform, false);
        yield return base.Init();

        //Load SoundBank
        for (int i = 0; i < m_SoundBankAssetKeys.Length; i++)
        {
            // Sound banks are loaded only after base Init has finished.
            var _SoundBank = AssetDictionaryUtil.GetSoundBank(m_SoundBankAssetKeys[i]);
            Instantiate(_SoundBank, transform, false);
            // One bank per frame: waiting after each instantiation spreads the cost, so Init takes
            // at least as many frames as there are keys.
            yield return new WaitForEndOfFrame();
        }

        // Stored config volumes are written to the mixers as they are, without going through
        // TransformPercentToVolume. Music uses VolumeSound, and every SFX mixer uses VolumeSfx.
        m_MusicAudioMixer.SetFloat(m_MixerVolumeId, Manager.ConfigModule.VolumeSound);
        m_AgencySFXMixer.SetFloat(m_MixerVolumeId, Manager.ConfigModule.VolumeSfx);
        m_GeneralSFXMixer.SetFloat(m_MixerVolumeId, Manager.ConfigModule.VolumeSfx);
        m_GridViewSFXMixer.SetFloat(m_MixerVolumeId, Manager.ConfigModule.VolumeSfx);
        m_MissionSFXMixer.SetFloat(m_MixerVolumeId, Manager.ConfigModule.VolumeSfx);
        m_ShuttleBaySFXMixer.SetFloat(m_MixerVolumeId, Manager.ConfigModule.VolumeSfx);
        m_SpacemapSFXMixer.SetFloat(m_MixerVolumeId, Manager.ConfigModule.VolumeSfx);

        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, "AudioManager");
        Debug.LogWarning("Init AudioManager time : " + (Time.time - m_TimeInitialze));
    }

    /// <summary>
    /// Reads only the general SFX mixer; this relies on ChangeSFXVolume giving all SFX mixers the
    /// same value. Example: -10 dB gives 30 / 40 = 0.75.
    /// </summary>
    public float SfxVolumePercent
    {
        get
        {
            float mixerVolume;
            float range = Mathf.Abs(MAX_VOLUME - MIN_VOLUME);

            m_GeneralSFXMixer.GetFloat(m_MixerVolumeId, out mixerVolume);

            if (mixerVolume <= NO_VOLUME)
            {
                return 0f;
            }
            else
            {
                return Mathf.Abs(MIN_VOLUME - mixerVolume) / range;
            }
        }
    }

    /// <summary>
    /// Same mapping as SfxVolumePercent, read from the music mixer.
    /// </summary>
    public float MusicVolumePercent
    {
        get
        {
            float mixerVolume;
            float range = Mathf.Abs(MAX_VOLUME - MIN_VOLUME);

            m_MusicAudioMixer.GetFloat(m_MixerVolumeId, out mixerVolume);

            if (mixerVolume <= NO_VOLUME)
            {
                return 0f;
            }
            else
            {
                return Mathf.Abs(MIN_VOLUME - mixerVolume) / range;
            }
        }
    }
    #endregion

    #region Event Handler
    /// <summary>
    /// Called when the appropriate dispatches are sent out, such as PLAYSOUND or STOPSOUND.
    /// </summary>
    /// <param name="aCDDispatch">A whole lot of information about the dispatch that was sent out.</param>
    public void OnCommand(CDDispatch aCDDispatch)
    {
        // Params are cast without checks, so senders must pass a string name for the play and
        // stop-sound commands, and a float for the fade and volume commands.
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.PLAYSOUND:
                PlaySound((string)aCDDispatch.m_Params[0]);
                break;
            case CDDispatchId.STOPSOUND:
                // Fade time is an optional second param. When it is absent, -1 is passed, which
                // falls below the 0.01 limit and so stops at once.
                float fadeOutTime = (aCDDispatch.m_Params.Length <= 1 ? -1f : (float)aCDDispatch.m_Params[1]);
                StopSound((string)aCDDispatch.m_Params[0], fadeOutTime);
                break;
            case CDDispatchId.PLAYAMBIANCE:
                PlayAmbiance((string)aCDDispatch.m_Params[0]);
                break;
            case CDDispatchId.STOPAMBIANCE:
                // STOPAMBIANCE and STOPMUSIC need the fade time at index 0; there is no default
                // here.
                StopAmbiance((float)aCDDispatch.m_Params[0]);
                break;
            case CDDispatchId.PLAYMUSIC:
                PlayMusic((string)aCDDispatch.m_Params[0]);
                break;
            case CDDispatchId.STOPMUSIC:
                StopMusic((float)aCDDispatch.m_Params[0]);
                break;
            case CDDispatchId.CHANGEMUSICVOLUME:
                ChangeMusicVolume((float)aCDDispatch.m_Params[0]);
                break;
            case CDDispatchId.CHANGESFXVOLUME:
                ChangeSFXVolume((float)aCDDispatch.m_Params[0]);
                break;
        }
    }
    #endregion

    #region Helper

    /// <summary>
    /// Starts playing a sound with the given audio item name.
    /// </summary>
    /// <param name="aSoundAudioItemName">The full name of the audio item to be played.</param>
    private void PlaySound(string aSoundAudioItemName)
    {
        AudioController.Play(aSoundAudioItemName);
    }

    /// <summary>
    /// Stops a sound with the given audio item name and fades out over a given amount of time.
    /// </summary>
    /// <param name="aSoundAudioItemName">The full name of the audio item to be stopped.</param>
    /// <param name="aFadeOutTime">The amount of time over which the sound will fade out. A time below 0.01f is considered instantaneous.</param>
    private void StopSound(string aSoundAudioItemName, float aFadeOutTime)
    {
        AudioController.Stop(aSoundAudioItemName, aFadeOutTime);
    }

    /// <summary>
    /// Starts playing an ambiance and quickly fades it in.
    /// </summary>
    /// <param name="aSoundAudioItemName">The full name of the audio item to be played.</param>
    private void PlayAmbiance(string aSoundAudioItemName)
    {
        AudioController.PlayAmbienceSound(aSoundAudioItemName);
    }

    /// <summary>
    /// Fades out the currently playing ambiance over a given amount of time.
    /// </summary>
    /// <param name="aFadeOutTime">The amount of time over which the ambiance will fade out. A time below 0.01f is considered instantaneous.</param>
    private void StopAmbiance(float aFadeOutTime)
    {
        AudioController.StopAmbienceSound(aFadeOutTime);
    }

    private void PlayMusic(string aSoundAudioItemName)
    {
        AudioController.PlayMusic(aSoundAudioItemName);
    }

    /// <summary>
    /// Fades out the currently playing music over a given amount of time.
    /// </summary>
    /// <param name="aFadeoutLength">The amount of time over which the music will fade out. A time below 0.01f is considered instantaneous.</param>
    private void StopMusic(float aFadeoutLength)
    {
        AudioController.StopMusic(aFadeoutLength);
    }

    /// <summary>
    /// Changes the volume of all playing and future tracks of Music.
    /// </summary>
    /// <param name="aVolumePercent">A value between 0 and 1 (inclusive) depicting how loud to play the volume.</param>
    private void ChangeMusicVolume(float aVolumePercent)
    {
        // Exactly 0 mutes at NO_VOLUME instead of using -40 dB. Example: 0.5 gives -20 dB, 0 gives
        // -80 dB.
        m_MusicAudioMixer.SetFloat(m_MixerVolumeId, aVolumePercent != 0 ? TransformPercentToVolume(aVolumePercent) : NO_VOLUME);
    }

    /// <summary>
    /// Changes the volume of all playing, as well as future, tracks of SFX.
    /// </summary>
    /// <param name="aVolumePercent">A value between 0 and 1 (inclusive) depicting how loud to play the volume.</param>
    private void ChangeSFXVolume(float aVolumePercent)
    {
        // All six SFX mixers get the same value, which SfxVolumePercent depends on when it reads
        // only the general mixer.
        m_AgencySFXMixer.SetFloat(m_MixerVolumeId, aVolumePercent != 0 ? TransformPercentToVolume(aVolumePercent) : NO_VOLUME);
        m_GeneralSFXMixer.SetFloat(m_MixerVolumeId, aVolumePercent != 0 ? TransformPercentToVolume(aVolumePercent) : NO_VOLUME);
        m_GridViewSFXMixer.SetFloat(m_MixerVolumeId, aVolumePercent != 0 ? TransformPercentToVolume(aVolumePercent) : NO_VOLUME);
        m_MissionSFXMixer.SetFloat(m_MixerVolumeId, aVolumePercent != 0 ? TransformPercentToVolume(aVolumePercent) : NO_VOLUME);
        m_ShuttleBaySFXMixer.SetFloat(m_MixerVolumeId, aVolumePercent != 0 ? TransformPercentToVolume(aVolumePercent) : NO_VOLUME);
        m_SpacemapSFXMixer.SetFloat(m_MixerVolumeId, aVolumePercent != 0 ? TransformPercentToVolume(aVolumePercent) : NO_VOLUME);
    }

    /// <summary>
    /// Transforms a given percentage to volume value, where volume is a float from -40(min) to 0(max).
    /// </summary>
    /// <param name="aPercent">A percentage from 0 to 1.0f.</param>
    /// <returns>The float representing how loud the volume is.</returns>
    public float TransformPercentToVolume(float aPercent)
    {
        // Linear in decibels: 0.25 gives -30, 1 gives 0. The input is not clamped, so values
        // outside 0..1 map outside -40..0.
        float range = Mathf.Abs(MAX_VOLUME - MIN_VOLUME);
        return MIN_VOLUME + aPercent * range;
    }
    #endregion
}
