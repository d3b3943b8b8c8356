// Stand-in for the Unity engine's Instantiate copy, written from what the game's scripts rest on: a copy of
// the serialized fields (public or [SerializeField], plain [Serializable] data copied by value, asset
// references kept), where references into the copied GameObject tree point into the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class ObjectCopier
    {
        const int depthLimit = 10;

        internal static Object CopyAsset(Object original)
        {
            Object copy = (Object)Create(original.GetType());
            CopyFields(original, copy, new Dictionary<object, object>(), 0);
            if (copy is ScriptableObject)
            {
                Engine.CallAssetMessage(copy, "Awake");
                Engine.CallAssetMessage(copy, "OnEnable");
            }
            return copy;
        }

        internal static GameObject CopyTree(GameObject source)
        {
            Dictionary<object, object> map = new Dictionary<object, object>();
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CreateTree(source, null, map, pairs);
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                CopyFields(pair.Key, pair.Value, map, 0);
            }
            return root;
        }

        static GameObject CreateTree(GameObject source, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject copy = new GameObject(source.name, source.transform is RectTransform);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.active = source.active;
            map[source] = copy;
            Transform from = source.transform;
            Transform to = copy.transform;
            map[from] = to;
            if (from is RectTransform)
            {
                RectTransform fromRect = (RectTransform)from;
                RectTransform toRect = (RectTransform)to;
                toRect.anchorMin = fromRect.anchorMin;
                toRect.anchorMax = fromRect.anchorMax;
                toRect.pivot = fromRect.pivot;
                toRect.sizeDelta = fromRect.sizeDelta;
            }
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            if (parent != null)
            {
                to.parentTransform = parent;
                parent.children.Add(to);
            }
            foreach (Component component in source.components)
            {
                if (component is Transform || component.destroyed)
                {
                    continue;
                }
                Component created = (Component)Create(component.GetType());
                created.name = copy.name;
                created.owner = copy;
                if (created is Behaviour)
                {
                    ((Behaviour)created).enabledFlag = ((Behaviour)component).enabledFlag;
                }
                copy.components.Add(created);
                map[component] = created;
                pairs.Add(new KeyValuePair<Component, Component>(component, created));
            }
            Engine.AddCopy(copy);
            foreach (Transform child in from.children)
            {
                if (!child.destroyed)
                {
                    CreateTree(child.gameObject, to, map, pairs);
                }
            }
            return copy;
        }

        static object Create(Type type)
        {
            ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return constructor != null ? constructor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
        }

        static bool IsEngineType(Type type)
        {
            return type.Assembly == typeof(Object).Assembly;
        }

        public static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Fields of UnityEngine.Events types are skipped, so a copy keeps what its
                    // constructor gave them, while Unity copies a UnityEvent's persistent
                    // listeners.
                    if (field.IsNotSerialized || field.IsInitOnly || typeof(Delegate).IsAssignableFrom(field.FieldType) || field.FieldType.Namespace == "UnityEngine.Events")
                    {
                        continue;
                    }
                    if (IsEngineType(t) || field.IsPublic || field.IsDefined(typeof(SerializeField), true))
                    {
                        if (IsSerializable(field.FieldType))
                        {
                            yield return field;
                        }
                    }
                }
            }
        }

        static bool IsSerializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            // Nested collections such as int[][] or List<int[]> pass this test, unlike Unity,
            // whose serializer skips a list or array whose elements are lists or arrays.
            if (type.IsArray)
            {
                return IsSerializable(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializable(type.GetGenericArguments()[0]);
            }
            // Any struct passes here, while Unity serializes a custom struct only when it is
            // marked [Serializable].
            if (type.IsValueType)
            {
                return true;
            }
            return !type.IsAbstract && !type.IsInterface && (type.IsSerializable || IsEngineType(type)) && !typeof(IDictionary).IsAssignableFrom(type);
        }

        static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo field in SerializedFields(source.GetType()))
            {
                field.SetValue(target, CopyValue(field.GetValue(source), map, depth + 1));
            }
        }

        static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            // Null stays null here, while Unity has no null for a plain [Serializable] class field
            // and gives the copy a new default instance.
            if (value == null)
            {
                return null;
            }
            Type type = value.GetType();
            if (value is Object)
            {
                object mapped;
                return map.TryGetValue(value, out mapped) ? mapped : value;
            }
            // Structs come back whole, private and non-serialized fields included, while Unity
            // rebuilds them from their serialized fields only.
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsValueType)
            {
                return value;
            }
            if (depth > depthLimit)
            {
                return null;
            }
            if (type.IsArray)
            {
                Array from = (Array)value;
                Array to = Array.CreateInstance(type.GetElementType(), from.Length);
                for (int i = 0; i < from.Length; i++)
                {
                    to.SetValue(CopyValue(from.GetValue(i), map, depth + 1), i);
                }
                return to;
            }
            if (value is IList && type.IsGenericType)
            {
                IList to = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    to.Add(CopyValue(item, map, depth + 1));
                }
                return to;
            }
            object copy = Create(type);
            CopyFields(value, copy, map, depth);
            return copy;
        }
    }
}
