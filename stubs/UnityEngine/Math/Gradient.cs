// Stand-in for the Unity engine's Gradient, written from the game's calls.
using System;

namespace UnityEngine
{
    /// <summary>
    /// There is no Evaluate here, unlike Unity's Gradient, so a color cannot be sampled from these
    /// keys.
    /// </summary>
    [Serializable]
    public class Gradient
    {
        GradientColorKey[] colorKeyList = new GradientColorKey[]
        {
            new GradientColorKey(Color.white, 0f),
            new GradientColorKey(Color.white, 1f)
        };

        GradientAlphaKey[] alphaKeyList = new GradientAlphaKey[]
        {
            new GradientAlphaKey(1f, 0f),
            new GradientAlphaKey(1f, 1f)
        };

        public GradientColorKey[] colorKeys
        {
            get { return (GradientColorKey[])colorKeyList.Clone(); }
            set { colorKeyList = (GradientColorKey[])value.Clone(); }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get { return (GradientAlphaKey[])alphaKeyList.Clone(); }
            set { alphaKeyList = (GradientAlphaKey[])value.Clone(); }
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }
    }
}
