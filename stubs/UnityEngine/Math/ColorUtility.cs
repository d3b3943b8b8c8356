// Stand-in for the Unity engine's ColorUtility, written from the game's calls.
using System;

namespace UnityEngine
{
    public static class ColorUtility
    {
        static byte ToByte(float channel)
        {
            return (byte)Math.Round(Mathf.Clamp01(channel) * 255f);
        }

        public static string ToHtmlStringRGBA(Color color)
        {
            return string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", ToByte(color.r), ToByte(color.g), ToByte(color.b), ToByte(color.a));
        }
    }
}
