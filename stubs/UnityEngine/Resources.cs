// Stand-in for UnityEngine.Resources (Unity engine): loads assets from Resources/<path>.json beside the program; a GameObject tree (a prefab) or a named blank asset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> componentTypes = new Dictionary<string, Type>();

        internal static void ClearCache() => loaded.Clear();

        static bool IsSceneType(Type type) => type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);

        public static T Load<T>(string path) where T : Object
        {
            Type type = typeof(T);
            if (!loaded.TryGetValue(path, out Object asset))
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
                if (!File.Exists(file))
                {
                    return null;
                }
                using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(file)))
                {
                    Loader loader = new Loader { file = "Resources/" + path + ".json" };
                    asset = IsSceneType(type) ? loader.LoadTree(document.RootElement) : loader.CreateAsset(type, document.RootElement);
                }
                loaded[path] = asset;
            }
            if (type == typeof(GameObject) || !IsSceneType(type))
            {
                return asset as T;
            }
            return (asset as GameObject)?.GetComponent(type) as T;
        }

        // Component classes live in the stand-ins or in an assembly that references them.
        static Type FindComponentType(string name, string file)
        {
            if (componentTypes.TryGetValue(name, out Type found))
            {
                return found;
            }
            Assembly stubs = typeof(Resources).Assembly;
            List<Assembly> assemblies = new List<Assembly> { stubs };
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly != stubs && Array.Exists(assembly.GetReferencedAssemblies(), a => a.Name == stubs.GetName().Name))
                {
                    assemblies.Add(assembly);
                }
            }
            foreach (Assembly assembly in assemblies)
            {
                foreach (Type type in assembly.GetTypes())
                {
                    if (type.Name == name && typeof(Component).IsAssignableFrom(type))
                    {
                        componentTypes[name] = type;
                        return type;
                    }
                }
            }
            throw new InvalidDataException($"{file}: no component type named '{name}'");
        }

        class Loader
        {
            public string file;
            GameObject root;
            readonly List<(Component, JsonElement)> pending = new List<(Component, JsonElement)>();

            public GameObject LoadTree(JsonElement json)
            {
                root = Build(json, null);
                foreach ((Component component, JsonElement fields) in pending)
                {
                    foreach (JsonProperty property in fields.EnumerateObject())
                    {
                        if (property.Name != "type")
                        {
                            SetMember(component, property.Name, property.Value);
                        }
                    }
                }
                return root;
            }

            GameObject Build(JsonElement json, Transform parent)
            {
                GameObject go = new GameObject(json.GetProperty("name").GetString(), true);
                if (parent != null)
                {
                    go.transform.AttachTo(parent);
                }
                if (json.TryGetProperty("active", out JsonElement active))
                {
                    go.SetActive(active.GetBoolean());
                }
                if (json.TryGetProperty("position", out JsonElement position))
                {
                    go.transform.localPosition = (Vector3)Convert(position, typeof(Vector3));
                }
                // Only position and rotation are read, so each loaded object keeps a local scale
                // of one, whereas a Unity prefab keeps its saved scale.
                if (json.TryGetProperty("rotation", out JsonElement rotation))
                {
                    go.transform.localRotation = Quaternion.Euler((Vector3)Convert(rotation, typeof(Vector3)));
                }
                if (json.TryGetProperty("components", out JsonElement components))
                {
                    foreach (JsonElement component in components.EnumerateArray())
                    {
                        Component added = Scene.CreateComponent(FindComponentType(component.GetProperty("type").GetString(), file));
                        go.Attach(added);
                        pending.Add((added, component));
                    }
                }
                if (json.TryGetProperty("children", out JsonElement children))
                {
                    foreach (JsonElement child in children.EnumerateArray())
                    {
                        Build(child, go.transform);
                    }
                }
                return go;
            }

            public Object CreateAsset(Type type, JsonElement json)
            {
                Object asset = (Object)Activator.CreateInstance(type, true);
                foreach (JsonProperty property in json.EnumerateObject())
                {
                    SetMember(asset, property.Name, property.Value);
                }
                return asset;
            }

            // A serialized field (public or [SerializeField], on the class or a base class), else a public settable property.
            void SetMember(object target, string name, JsonElement value)
            {
                for (Type t = target.GetType(); t != null; t = t.BaseType)
                {
                    FieldInfo field = t.GetField(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (field != null && (field.IsPublic || field.IsDefined(typeof(SerializeField), false)))
                    {
                        field.SetValue(target, Convert(value, field.FieldType));
                        return;
                    }
                }
                // Public settable properties are also filled, which Unity's serializer never does;
                // it fills only public or SerializeField fields.
                PropertyInfo property = target.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
                if (property != null && property.CanWrite)
                {
                    property.SetValue(target, Convert(value, property.PropertyType));
                    return;
                }
                // Unknown keys make the load throw here, whereas Unity ignores serialized data for
                // fields that do not exist.
                throw new InvalidDataException($"{file}: {target.GetType().Name} has no serialized field '{name}'");
            }

            object Convert(JsonElement json, Type type)
            {
                if (type == typeof(string))
                {
                    return json.GetString();
                }
                if (type == typeof(bool))
                {
                    return json.GetBoolean();
                }
                if (type.IsEnum)
                {
                    return Enum.Parse(type, json.GetString());
                }
                if (type.IsPrimitive)
                {
                    return System.Convert.ChangeType(json.GetDouble(), type, CultureInfo.InvariantCulture);
                }
                if (type == typeof(Vector3))
                {
                    return new Vector3(json[0].GetSingle(), json[1].GetSingle(), json[2].GetSingle());
                }
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(type.GetElementType(), json.GetArrayLength());
                    for (int i = 0; i < array.Length; i++)
                    {
                        array.SetValue(Convert(json[i], type.GetElementType()), i);
                    }
                    return array;
                }
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    IList list = (IList)Activator.CreateInstance(type);
                    foreach (JsonElement item in json.EnumerateArray())
                    {
                        list.Add(Convert(item, type.GetGenericArguments()[0]));
                    }
                    return list;
                }
                // Only classes are built from JSON objects, so a serializable struct field ends in
                // the cannot-read exception, whereas Unity serializes such structs.
                if (json.ValueKind == JsonValueKind.Object && type.IsClass && type.IsSerializable && !typeof(Object).IsAssignableFrom(type))
                {
                    object value = Activator.CreateInstance(type, true);
                    foreach (JsonProperty property in json.EnumerateObject())
                    {
                        SetMember(value, property.Name, property.Value);
                    }
                    return value;
                }
                if (IsSceneType(type) && json.ValueKind == JsonValueKind.String)
                {
                    string path = json.GetString();
                    Transform found = root.transform.Find(path);
                    object target = found == null ? null : type == typeof(GameObject) ? found.gameObject : found.gameObject.GetComponent(type);
                    if (target == null)
                    {
                        throw new InvalidDataException($"{file}: no {type.Name} at '{path}'");
                    }
                    return target;
                }
                if (typeof(Object).IsAssignableFrom(type) && !IsSceneType(type))
                {
                    if (json.ValueKind == JsonValueKind.String)
                    {
                        // A string gives a new empty asset with only its name set, so two fields
                        // naming one asset get separate objects, unlike Unity, where both refer to
                        // the same asset.
                        Object blank = (Object)Activator.CreateInstance(type, true);
                        blank.name = json.GetString();
                        return blank;
                    }
                    if (json.ValueKind == JsonValueKind.Object)
                    {
                        return CreateAsset(type, json);
                    }
                }
                throw new InvalidDataException($"{file}: cannot read {json.GetRawText()} as {type.Name}");
            }
        }
    }
}
