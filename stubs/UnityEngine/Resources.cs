// Stand-in for Unity (UnityEngine): Resources reads data files from every Resources folder under Application.dataPath; a missing
// one is null, as in Unity, but for art (textures, sprites, materials, meshes, audio and animation clips), which is blank.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        internal TextAsset(byte[] bytes)
        {
            _bytes = bytes;
        }

        public string text => Encoding.UTF8.GetString(_bytes);
    }

    public static class Resources
    {
        internal static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        internal static Dictionary<string, List<string>> index;
        private static readonly string[] textExtensions = { ".txt", ".json", ".xml", ".bytes", ".csv" };

        private static Dictionary<string, List<string>> Index
        {
            get
            {
                if (index != null)
                {
                    return index;
                }
                index = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
                if (!Directory.Exists(Application.dataPath))
                {
                    return index;
                }
                foreach (var dir in Directory.EnumerateDirectories(Application.dataPath, "Resources", SearchOption.AllDirectories))
                {
                    foreach (var file in Directory.EnumerateFiles(dir, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".meta")))
                    {
                        var rel = Path.GetRelativePath(dir, file).Replace('\\', '/');
                        var key = rel.EndsWith(".prefab.json", StringComparison.OrdinalIgnoreCase)
                            ? rel.Substring(0, rel.Length - ".prefab.json".Length)
                            : Path.ChangeExtension(rel, null);
                        if (!index.TryGetValue(key, out var files))
                        {
                            index[key] = files = new List<string>();
                        }
                        files.Add(file);
                    }
                }
                return index;
            }
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            path = path.Trim('/');
            var key = (path.ToLowerInvariant(), systemTypeInstance);
            if (cache.TryGetValue(key, out var cached) && cached)
            {
                return cached;
            }
            var name = path.Substring(path.LastIndexOf('/') + 1);
            Object asset;
            Engine.loadingAssets++;
            try
            {
                asset = Index.TryGetValue(path, out var files) ? FromFiles(files, systemTypeInstance, path, name) : Placeholder(systemTypeInstance, name);
            }
            finally
            {
                Engine.loadingAssets--;
            }
            if (asset)
            {
                cache[key] = asset;
            }
            return asset;
        }

        /// <summary>
        /// Only keys under the folder named by path are found, subfolders included, so a path
        /// naming a single asset gives an empty array, while Unity then returns the assets in that
        /// file.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var prefix = path.Trim('/');
            prefix = prefix.Length == 0 ? "" : prefix + "/";
            return Index.Keys.Where(k => k.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)).OrderBy(k => k, StringComparer.Ordinal)
                .Select(k => Load(k, typeof(T)) as T).Where(a => a != null).ToArray();
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            var request = new ResourceRequest();
            Engine.pendingOps.Add(() =>
            {
                request.asset = Load(path, typeof(T));
                request.Complete();
                return true;
            });
            return request;
        }

        /// <summary>
        /// Frees nothing: the operation just completes, and every loaded asset stays in the cache;
        /// Unity unloads assets that are no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            Engine.pendingOps.Add(() =>
            {
                op.Complete();
                return true;
            });
            return op;
        }

        private static bool IsSceneType(Type type) => type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type.IsInterface;

        internal static Object FromFiles(List<string> files, Type type, string path, string name)
        {
            var prefab = files.FirstOrDefault(f => f.EndsWith(".prefab.json", StringComparison.OrdinalIgnoreCase));
            var json = files.FirstOrDefault(f => f != prefab && f.EndsWith(".json", StringComparison.OrdinalIgnoreCase));
            if (type == typeof(TextAsset))
            {
                var file = files.FirstOrDefault(f => textExtensions.Contains(Path.GetExtension(f).ToLowerInvariant())) ?? files[0];
                return new TextAsset(File.ReadAllBytes(file)) { name = name };
            }
            if (IsSceneType(type) && prefab != null)
            {
                var go = BuildPrefab(JObject.Parse(File.ReadAllText(prefab)));
                return type == typeof(GameObject) ? go : go.GetComponent(type) as Object;
            }
            // An image is a Texture2D, also when asked for as a Texture; its data file gives its size (blank pixels).
            if (json != null && (type == typeof(Texture) || type == typeof(Texture2D)))
            {
                var size = JObject.Parse(File.ReadAllText(json));
                return new Texture2D((int)size["width"], (int)size["height"]) { name = name };
            }
            // Other assets with a data file (an animator controller, a clip) are read the same way.
            if (json != null && (typeof(ScriptableObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type) || type.GetConstructor(Type.EmptyTypes) != null))
            {
                var target = typeof(ScriptableObject).IsAssignableFrom(type)
                    ? ScriptableObject.CreateInstance(type)
                    : typeof(Component).IsAssignableFrom(type) ? (Object)new GameObject(name).AddComponent(type) : (Object)Activator.CreateInstance(type);
                target.name = name;
                Populate(JObject.Parse(File.ReadAllText(json)), target, null);
                Fill(target, 0);
                Serial.AfterDeserialize(target);
                return target;
            }
            return Placeholder(type, name);
        }

        private static GameObject BuildPrefab(JObject root)
        {
            var fields = new List<(Component, JObject)>();
            var go = BuildNode(root, fields);
            foreach (var (component, values) in fields)
            {
                Populate(values, component, go);
            }
            foreach (var component in go.GetComponentsInChildren<Component>(true))
            {
                if (!(component is Transform))
                {
                    Fill(component, 0);
                }
                Serial.AfterDeserialize(component);
            }
            return go;
        }

        private static GameObject BuildNode(JObject node, List<(Component, JObject)> fields)
        {
            var go = new GameObject((string)node["name"] ?? "GameObject");
            go.SetActive((bool?)node["active"] ?? true);
            foreach (var c in node["components"]?.Children<JObject>() ?? Enumerable.Empty<JObject>())
            {
                var type = FindType((string)c["type"], typeof(Component));
                if (type == null)
                {
                    Debug.LogWarning("Unknown component type in prefab: " + c["type"]);
                    continue;
                }
                var component = go.AddComponent(type);
                // A component left disabled in the editor ("enabled": false).
                if (component is Behaviour behaviour && (bool?)c["enabled"] == false)
                {
                    behaviour.enabled = false;
                }
                if (c["fields"] is JObject values)
                {
                    fields.Add((component, values));
                }
            }
            foreach (var child in node["children"]?.Children<JObject>() ?? Enumerable.Empty<JObject>())
            {
                BuildNode(child, fields).transform.SetParent(go.transform, false);
            }
            return go;
        }

        internal static Type FindType(string name, Type baseType)
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            return assemblies.Select(a => a.GetType(name)).FirstOrDefault(t => t != null)
                ?? assemblies.SelectMany(a =>
                {
                    try
                    {
                        return a.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        return e.Types.Where(t => t != null).ToArray();
                    }
                }).FirstOrDefault(t => t.Name == name && baseType.IsAssignableFrom(t));
        }

        private static void Populate(JObject values, object target, GameObject root)
        {
            var serializer = JsonSerializer.Create(new JsonSerializerSettings
            {
                ContractResolver = new UnityContractResolver(),
                Converters = { new ReferenceConverter(root) },
                ObjectCreationHandling = ObjectCreationHandling.Replace
            });
            using (var reader = values.CreateReader())
            {
                serializer.Populate(reader, target);
            }
        }

        private sealed class UnityContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                // A Transform's serialized data is its local position, rotation and scale.
                return typeof(Transform).IsAssignableFrom(objectType)
                    ? typeof(Transform).GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.Name.StartsWith("_local")).Concat(Serial.Fields(objectType)).Cast<MemberInfo>().ToList()
                    : typeof(Object).IsAssignableFrom(objectType) || Serial.IsPlainClass(objectType) || objectType.IsValueType && !objectType.IsPrimitive
                    ? Serial.Fields(objectType).Cast<MemberInfo>().ToList()
                    : base.GetSerializableMembers(objectType);
            }

            // Unity serializes a [Serializable] class or an engine object by its fields, even one that is also a collection (Transform).
            protected override JsonContract CreateContract(Type objectType)
            {
                return Serial.IsPlainClass(objectType) || typeof(Object).IsAssignableFrom(objectType) ? CreateObjectContract(objectType) : base.CreateContract(objectType);
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                return property;
            }
        }

        private sealed class ReferenceConverter : JsonConverter
        {
            private readonly GameObject _root;

            public ReferenceConverter(GameObject root)
            {
                _root = root;
            }

            public override bool CanWrite => false;

            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                var token = JToken.Load(reader);
                if (token.Type != JTokenType.String)
                {
                    return null;
                }
                var path = (string)token;
                var t = _root == null ? null : path.Length == 0 ? _root.transform : _root.transform.Find(path);
                if (t != null)
                {
                    return objectType == typeof(GameObject) ? t.gameObject : (object)t.GetComponent(objectType);
                }
                return Load(path, objectType);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }

        private static readonly Type[] art = { typeof(Texture), typeof(Sprite), typeof(Material), typeof(Mesh), typeof(AudioClip), typeof(AnimationClip) };

        // Art with no data file is a blank one; anything else with no file is null, as in Unity.
        internal static Object Placeholder(Type type, string name)
        {
            if (!art.Any(t => t.IsAssignableFrom(type)) || type.IsAbstract)
            {
                return null;
            }
            var o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }

        // As Unity deserializes: unset strings, lists and plain classes are never null; unset object references stay null.
        private static void Fill(object target, int depth)
        {
            if (depth >= 10)
            {
                return;
            }
            foreach (var f in Serial.Fields(target.GetType()).Where(f => f.DeclaringType.Assembly != typeof(Object).Assembly))
            {
                var type = f.FieldType;
                var value = f.GetValue(target);
                var element = Serial.ElementType(type);
                if (value != null)
                {
                    if (Serial.IsPlainClass(type))
                    {
                        Fill(value, depth + 1);
                    }
                }
                else if (type == typeof(string))
                {
                    f.SetValue(target, "");
                }
                else if (element != null)
                {
                    // As Unity deserializes it: a list or array left unset is empty.
                    var array = Array.CreateInstance(element, 0);
                    f.SetValue(target, type.IsArray ? array : Activator.CreateInstance(type, array));
                }
                else if (Serial.IsPlainClass(type))
                {
                    var plain = Serial.New(type);
                    Fill(plain, depth + 1);
                    f.SetValue(target, plain);
                }
            }
        }
    }
}
