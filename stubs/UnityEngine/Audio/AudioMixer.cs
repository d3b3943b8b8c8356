// Stand-in for the Unity engine's UnityEngine.Audio package (AudioMixer), written from the game's calls:
// exposed parameters keep the values set on them.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private Dictionary<string, float> parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }
    }
}
