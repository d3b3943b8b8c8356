// Stand-in for the Unity engine's ScriptableObject and asset types, written from the game's calls.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject created = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.CallAssetMessage(created, "Awake");
            Engine.CallAssetMessage(created, "OnEnable");
            return created;
        }
    }

    public class Sprite : Object
    {
        /// <summary>
        /// Settable here; Unity's Sprite.bounds is read-only, computed from the sprite.
        /// </summary>
        public Bounds bounds;
    }

    public class Material : Object
    {
        /// <summary>
        /// A field of its own here, untouched by SetColor("_Color", ...); Unity's color is the
        /// shader's main colour property.
        /// </summary>
        public Color color = Color.white;

        public Material()
        {
        }

        public Material(Material source)
        {
            color = source.color;
            name = source.name;
            foreach (System.Collections.Generic.KeyValuePair<string, object> entry in source.properties.values)
            {
                properties.values[entry.Key] = entry.Value;
            }
        }

        readonly MaterialPropertyBlock properties = new MaterialPropertyBlock();

        public void SetFloat(string name, float value)
        {
            properties.SetFloat(name, value);
        }

        public float GetFloat(string name)
        {
            return properties.GetFloat(name);
        }

        public void SetColor(string name, Color value)
        {
            properties.SetColor(name, value);
        }

        public Color GetColor(string name)
        {
            return properties.GetColor(name);
        }
    }

    public class AnimationEvent
    {
        public string functionName;
        public float time;
    }

    public class AnimationClip : Object
    {
        public float length;
        public AnimationEvent[] events = new AnimationEvent[0];
    }

    public class RuntimeAnimatorController : Object
    {
        public string defaultState;
    }
}
