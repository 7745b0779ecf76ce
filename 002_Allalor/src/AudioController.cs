using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stand-in for the audio toolkit's AudioController (a plug-in: there is no sound output here).
/// The main controller and each sound bank are instances in the scene; the static calls keep what
/// was asked for: the last sound played, the current music and the current ambience.
/// </summary>
public class AudioController : MonoBehaviour
{
    static readonly List<AudioController> s_Controllers = new List<AudioController>();

    public static string LastSound { get; private set; }
    public static string CurrentMusic { get; private set; }
    public static string CurrentAmbience { get; private set; }
    public static int ControllerCount { get { return s_Controllers.Count; } }

    void Awake()
    {
        s_Controllers.Add(this);
    }

    void OnDestroy()
    {
        s_Controllers.Remove(this);
    }

    public static void Play(string aAudioId)
    {
        LastSound = aAudioId;
    }

    /// <summary>
    /// The fade time has nothing to fade here.
    /// </summary>
    public static void Stop(string aAudioId, float aFadeOutLength)
    {
        if (LastSound == aAudioId)
        {
            LastSound = null;
        }
    }

    public static void PlayMusic(string aAudioId)
    {
        CurrentMusic = aAudioId;
    }

    public static void StopMusic(float aFadeOutLength)
    {
        CurrentMusic = null;
    }

    public static void PlayAmbienceSound(string aAudioId)
    {
        CurrentAmbience = aAudioId;
    }

    public static void StopAmbienceSound(float aFadeOutLength)
    {
        CurrentAmbience = null;
    }
}
