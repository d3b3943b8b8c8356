// Stand-in for the Unity engine's Resources, reading the game's assets from JSON files below Application.dataPath
// (the format is described in Assets/FORMAT.md). Each file is read once and always hands out the same object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static Dictionary<string, List<Type>> typesByName;
        static int indexedAssemblies;

        // What one file builds: its objects by name (inline objects) and by path (a prefab's GameObjects), and the
        // references that are resolved once the whole file is built.
        class AssetFile
        {
            public string path;
            public readonly Dictionary<string, Object> named = new Dictionary<string, Object>();
            public readonly Dictionary<string, Object> paths = new Dictionary<string, Object>();
            public readonly List<Action> fixups = new List<Action>();
            public readonly List<Object> created = new List<Object>();
        }

        public static T Load<T>(string path) where T : Object
        {
            // Only the single Resources folder directly under Application.dataPath is searched,
            // whereas Unity searches every folder named Resources in the project.
            return (T)As(LoadAsset("Resources/" + path), typeof(T));
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> found = new List<T>();
            // Like Load, this reads only Application.dataPath/Resources and not the other
            // Resources folders that Unity would include.
            string folder = Path.Combine(Application.dataPath, "Resources", path);
            if (!Directory.Exists(folder))
            {
                return found.ToArray();
            }
            List<string> files = new List<string>(Directory.GetFiles(folder, "*.json", SearchOption.AllDirectories));
            files.Sort(StringComparer.Ordinal);
            foreach (string file in files)
            {
                string relative = Path.GetRelativePath(Application.dataPath, file).Replace('\\', '/');
                Object asset = As(LoadAsset(relative.Substring(0, relative.Length - ".json".Length)), typeof(T));
                if (asset != null)
                {
                    found.Add((T)asset);
                }
            }
            return found.ToArray();
        }

        internal static void Unload()
        {
            loaded.Clear();
        }

        // An asset by its path below Assets/ without ".json", e.g. "Resources/Skills/Walk" or "Prefabs/Cell".
        internal static Object LoadAsset(string assetPath)
        {
            if (assetPath.StartsWith("Assets/"))
            {
                assetPath = assetPath.Substring("Assets/".Length);
            }
            string fullPath = Path.GetFullPath(Path.Combine(Application.dataPath, assetPath + ".json"));
            Object asset;
            if (loaded.TryGetValue(fullPath, out asset))
            {
                return asset;
            }
            if (!File.Exists(fullPath))
            {
                return null;
            }
            AssetFile file = new AssetFile();
            file.path = assetPath + ".json";
            string fileName = Path.GetFileName(assetPath);
            JsonDocumentOptions options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
            try
            {
                using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(fullPath), options))
                {
                    JsonElement json = document.RootElement;
                    if (StringOf(json, "type") == "GameObject")
                    {
                        asset = BuildGameObject(json, fileName, null, "", file);
                    }
                    else
                    {
                        asset = CreateObject(json, typeof(Object), file);
                        if (asset != null)
                        {
                            asset.name = fileName;
                        }
                    }
                }
            }
            catch (JsonException e)
            {
                Debug.LogError(assetPath + ".json: " + e.Message);
                return null;
            }
            file.paths[""] = asset;
            loaded[fullPath] = asset;
            foreach (Action fixup in file.fixups)
            {
                fixup();
            }
            foreach (Object created in file.created)
            {
                Engine.CallAssetMessage(created, "Awake");
                Engine.CallAssetMessage(created, "OnEnable");
            }
            return asset;
        }

        static Object As(Object asset, Type type)
        {
            if (type.IsInstanceOfType(asset))
            {
                return asset;
            }
            GameObject go = asset as GameObject;
            if (go != null && typeof(Component).IsAssignableFrom(type))
            {
                return go.GetComponent(type);
            }
            return null;
        }

        static GameObject BuildGameObject(JsonElement json, string name, Transform parent, string path, AssetFile file)
        {
            JsonElement rect;
            bool isRect = json.TryGetProperty("rectTransform", out rect) && rect.ValueKind == JsonValueKind.True;
            GameObject go = new GameObject(StringOf(json, "name") ?? name, isRect);
            file.paths.TryAdd(path, go);
            Transform transform = go.transform;
            if (parent != null)
            {
                transform.parentTransform = parent;
                parent.children.Add(transform);
            }
            foreach (JsonProperty property in json.EnumerateObject())
            {
                JsonElement value = property.Value;
                switch (property.Name)
                {
                    case "type":
                    case "name":
                    case "rectTransform":
                        break;
                    case "active":
                        go.active = value.GetBoolean();
                        break;
                    case "tag":
                        go.tag = value.GetString();
                        break;
                    case "layer":
                        go.layer = value.GetInt32();
                        break;
                    case "position":
                        SetMember(transform, "localPosition", value, file);
                        break;
                    case "scale":
                        SetMember(transform, "localScale", value, file);
                        break;
                    case "rotation":
                        if (value.ValueKind == JsonValueKind.Number)
                        {
                            transform.localRotation = Quaternion.Euler(0f, 0f, value.GetSingle());
                        }
                        else
                        {
                            ReadValue(value, typeof(Vector3), v => transform.localRotation = Quaternion.Euler((Vector3)v), file, go.name + ".rotation");
                        }
                        break;
                    case "components":
                        foreach (JsonElement item in value.EnumerateArray())
                        {
                            AddComponent(go, item, file);
                        }
                        break;
                    case "children":
                        foreach (JsonElement item in value.EnumerateArray())
                        {
                            string childName = StringOf(item, "name") ?? "GameObject";
                            BuildGameObject(item, childName, transform, path == "" ? childName : path + "/" + childName, file);
                        }
                        break;
                    default:
                        SetMember(transform, property.Name, value, file);
                        break;
                }
            }
            return go;
        }

        static void AddComponent(GameObject go, JsonElement json, AssetFile file)
        {
            string typeName = StringOf(json, "type");
            Type type = typeName == null ? null : FindType(typeName, typeof(Component));
            if (type == null)
            {
                Debug.LogWarning(file.path + ": " + go.name + " has a component of unknown type \"" + typeName + "\"");
                return;
            }
            Component component = typeof(Transform).IsAssignableFrom(type) ? go.transform : go.AddComponentInternal(type, false);
            JsonElement enabled;
            if (component is Behaviour && json.TryGetProperty("enabled", out enabled) && enabled.ValueKind == JsonValueKind.False)
            {
                ((Behaviour)component).enabledFlag = false;
            }
            Fill(component, json, file);
        }

        // A ScriptableObject or other asset object: the root of a file or an inline object with its own "type".
        static Object CreateObject(JsonElement json, Type baseType, AssetFile file)
        {
            string typeName = StringOf(json, "type");
            Type type = typeName == null ? null : FindType(typeName, baseType);
            if (type == null || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogWarning(file.path + ": no asset type \"" + typeName + "\" that is a " + baseType.Name);
                return null;
            }
            Object created = (Object)Create(type);
            string name = StringOf(json, "name");
            if (!string.IsNullOrEmpty(name))
            {
                created.name = name;
                file.named.TryAdd(name, created);
            }
            file.created.Add(created);
            Fill(created, json, file);
            return created;
        }

        static object Create(Type type)
        {
            ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return constructor != null ? constructor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
        }

        static void Fill(object target, JsonElement json, AssetFile file)
        {
            foreach (JsonProperty property in json.EnumerateObject())
            {
                SetMember(target, property.Name, property.Value, file);
            }
        }

        // A serialized field by its name; on a stand-in engine type also a public property.
        static void SetMember(object target, string key, JsonElement value, AssetFile file)
        {
            Type type = target.GetType();
            string where = type.Name + "." + key;
            try
            {
                foreach (FieldInfo field in ObjectCopier.SerializedFields(type))
                {
                    if (field.Name == key)
                    {
                        ReadValue(value, field.FieldType, v => field.SetValue(target, v), file, where);
                        return;
                    }
                }
                if (target is Object && (key == "type" || key == "name" || key == "enabled"))
                {
                    return;
                }
                PropertyInfo property = type.Assembly == typeof(Object).Assembly ? type.GetProperty(key, BindingFlags.Instance | BindingFlags.Public) : null;
                if (property != null && property.CanWrite)
                {
                    ReadValue(value, property.PropertyType, v => property.SetValue(target, v), file, where);
                    return;
                }
                Debug.LogWarning(file.path + ": " + where + " is not a serialized field");
            }
            catch (Exception e) when (e is InvalidOperationException || e is FormatException || e is ArgumentException || e is OverflowException || e is InvalidCastException)
            {
                Debug.LogWarning(file.path + ": cannot read " + where + " from " + value.GetRawText() + " (" + e.Message + ")");
            }
        }

        static void ReadValue(JsonElement value, Type type, Action<object> set, AssetFile file, string where)
        {
            JsonValueKind kind = value.ValueKind;
            if (kind == JsonValueKind.Null)
            {
                return;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                ReadReference(value, type, set, file, where);
            }
            else if (type == typeof(string))
            {
                set(kind == JsonValueKind.String ? value.GetString() : value.GetRawText());
            }
            else if (type.IsEnum)
            {
                set(kind == JsonValueKind.String ? Enum.Parse(type, value.GetString()) : Enum.ToObject(type, value.GetInt64()));
            }
            else if (type == typeof(bool))
            {
                set(value.GetBoolean());
            }
            else if (type.IsPrimitive)
            {
                long whole;
                set(Convert.ChangeType(value.TryGetInt64(out whole) ? (object)whole : value.GetDouble(), type, CultureInfo.InvariantCulture));
            }
            else if (type.IsArray && kind == JsonValueKind.Array)
            {
                Type element = type.GetElementType();
                Array array = Array.CreateInstance(element, value.GetArrayLength());
                int i = 0;
                foreach (JsonElement item in value.EnumerateArray())
                {
                    int index = i++;
                    ReadValue(item, element, v => array.SetValue(v, index), file, where + "[" + index + "]");
                }
                set(array);
            }
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && kind == JsonValueKind.Array)
            {
                Type element = type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(type);
                int i = 0;
                foreach (JsonElement item in value.EnumerateArray())
                {
                    int index = i++;
                    list.Add(element.IsValueType ? Activator.CreateInstance(element) : null);
                    ReadValue(item, element, v => list[index] = v, file, where + "[" + index + "]");
                }
                set(list);
            }
            else if (type.IsValueType && kind == JsonValueKind.Array)
            {
                set(FromNumbers(value, type));
            }
            else if (kind == JsonValueKind.Object && !type.IsAbstract && !type.IsInterface)
            {
                object box = Create(type);
                int before = file.fixups.Count;
                Fill(box, value, file);
                set(box);
                if (type.IsValueType && file.fixups.Count > before)
                {
                    file.fixups.Add(() => set(box));
                }
            }
            else
            {
                throw new FormatException("not a " + type.Name);
            }
        }

        // Vectors, quaternions, colours and rects: a constructor that takes as many numbers as the array has.
        static object FromNumbers(JsonElement value, Type type)
        {
            int count = value.GetArrayLength();
            foreach (ConstructorInfo constructor in type.GetConstructors())
            {
                ParameterInfo[] parameters = constructor.GetParameters();
                if (parameters.Length != count || !Array.TrueForAll(parameters, p => p.ParameterType.IsPrimitive))
                {
                    continue;
                }
                object[] arguments = new object[count];
                int i = 0;
                foreach (JsonElement item in value.EnumerateArray())
                {
                    arguments[i] = Convert.ChangeType(item.GetDouble(), parameters[i].ParameterType, CultureInfo.InvariantCulture);
                    i++;
                }
                return constructor.Invoke(arguments);
            }
            throw new FormatException(type.Name + " does not take " + count + " numbers");
        }

        static void ReadReference(JsonElement value, Type type, Action<object> set, AssetFile file, string where)
        {
            if (value.ValueKind == JsonValueKind.Object)
            {
                Object created = CreateObject(value, type, file);
                if (created != null)
                {
                    set(created);
                }
                return;
            }
            string reference = value.GetString();
            file.fixups.Add(() =>
            {
                Object found;
                if (!file.named.TryGetValue(reference, out found) && !file.paths.TryGetValue(reference == "." ? "" : reference, out found))
                {
                    found = LoadAsset(reference);
                }
                found = As(found, type);
                if (found == null)
                {
                    Debug.LogWarning(file.path + ": " + where + " \"" + reference + "\" names no " + type.Name);
                    return;
                }
                set(found);
            });
        }

        static string StringOf(JsonElement json, string key)
        {
            JsonElement value;
            if (json.ValueKind == JsonValueKind.Object && json.TryGetProperty(key, out value) && value.ValueKind == JsonValueKind.String)
            {
                return value.GetString();
            }
            return null;
        }

        // A class by its Name or FullName (nested types as Outer+Inner or Outer.Inner) that fits baseType.
        static Type FindType(string name, Type baseType)
        {
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            for (int pass = 0; pass < 2; pass++)
            {
                if (typesByName == null || pass == 1 && assemblies.Length != indexedAssemblies)
                {
                    IndexTypes(assemblies);
                }
                List<Type> types;
                if (typesByName.TryGetValue(name, out types))
                {
                    foreach (Type type in types)
                    {
                        if (baseType.IsAssignableFrom(type) && !type.IsAbstract)
                        {
                            return type;
                        }
                    }
                }
            }
            return null;
        }

        static void IndexTypes(Assembly[] assemblies)
        {
            typesByName = new Dictionary<string, List<Type>>();
            indexedAssemblies = assemblies.Length;
            foreach (Assembly assembly in assemblies)
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type type in types)
                {
                    if (type == null || !type.IsClass || type.IsGenericTypeDefinition)
                    {
                        continue;
                    }
                    string nested = type.Name;
                    for (Type outer = type.DeclaringType; outer != null; outer = outer.DeclaringType)
                    {
                        nested = outer.Name + "+" + nested;
                    }
                    foreach (string key in new HashSet<string> { type.Name, nested, nested.Replace('+', '.'), type.FullName, type.FullName.Replace('+', '.') })
                    {
                        List<Type> list;
                        if (!typesByName.TryGetValue(key, out list))
                        {
                            list = new List<Type>();
                            typesByName[key] = list;
                        }
                        list.Add(type);
                    }
                }
            }
        }
    }
}
