// Stand-in for the audio toolkit plug-in's AudioController (the game's sound player, global
// namespace; not rebuilt here). It plays nothing: it records what is played and stopped (sounds,
// ambience, music) and logs it, so a host or a test can see what the game asked for. Sound
// banks are further AudioControllers instantiated from prefabs; the calls are static.
using System.Collections.Generic;
using UnityEngine;

public class AudioController : MonoBehaviour
{
    /// <summary>Every call in order, e.g. "Play UI_Click", "Stop UI_Click 0.5", "PlayMusic Theme".</summary>
    public static readonly List<string> History = new List<string>();

    /// <summary>The ambience and music playing now (null when stopped).</summary>
    public static string CurrentAmbience { get; private set; }
    public static string CurrentMusic { get; private set; }

    public static void Play(string aAudioId)
    {
        Record("Play " + aAudioId);
    }

    public static void Stop(string aAudioId, float aFadeOutLength)
    {
        Record("Stop " + aAudioId + " " + aFadeOutLength);
    }

    public static void PlayAmbienceSound(string aAudioId)
    {
        CurrentAmbience = aAudioId;
        Record("PlayAmbienceSound " + aAudioId);
    }

    public static void StopAmbienceSound(float aFadeOutLength)
    {
        CurrentAmbience = null;
        Record("StopAmbienceSound " + aFadeOutLength);
    }

    public static void PlayMusic(string aAudioId)
    {
        CurrentMusic = aAudioId;
        Record("PlayMusic " + aAudioId);
    }

    public static void StopMusic(float aFadeOutLength)
    {
        CurrentMusic = null;
        Record("StopMusic " + aFadeOutLength);
    }

    static void Record(string aCall)
    {
        History.Add(aCall);
        Debug.Log("[AudioController] " + aCall);
    }
}
