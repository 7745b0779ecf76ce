// Stand-in for Unity's audio mixer (UnityEngine.Audio.AudioMixer; the Unity engine is not rebuilt
// here). No sound is made: a mixer keeps the values of its exposed parameters (SetFloat exposes a
// name; GetFloat of a name never set answers false, as for an unexposed parameter in Unity).
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_Exposed = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            if (string.IsNullOrEmpty(name)) { return false; }
            m_Exposed[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return m_Exposed.TryGetValue(name ?? string.Empty, out value);
        }
    }
}
