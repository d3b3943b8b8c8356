// Stand-in for the Unity engine's Bounds, written from the game's calls.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Only size is exposed here, while Unity's Bounds also has center, extents, min and max.
    /// </summary>
    [Serializable]
    public struct Bounds
    {
        Vector3 centerValue;
        Vector3 extentsValue;

        public Bounds(Vector3 center, Vector3 size)
        {
            centerValue = center;
            extentsValue = size * 0.5f;
        }

        public Vector3 size
        {
            get { return extentsValue * 2f; }
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Center: {0}, Extents: {1}", centerValue, extentsValue);
        }
    }
}
