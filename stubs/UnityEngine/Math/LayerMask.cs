// Stand-in for the Unity engine's LayerMask, written from the game's calls: the built-in layers
// and the game's own user layer.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 },
            { "TransparentFX", 1 },
            { "Ignore Raycast", 2 },
            { "Water", 4 },
            { "UI", 5 },
            { "Ragdoll", 8 }
        };

        public static int NameToLayer(string layerName)
        {
            int layer;
            if (layerName != null && layers.TryGetValue(layerName, out layer))
            {
                return layer;
            }
            return -1;
        }
    }
}
