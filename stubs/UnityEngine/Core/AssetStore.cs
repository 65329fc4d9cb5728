// Stand-in for Unity's asset database: reads files under EngineLoop.AssetsRoot (prefabs, text, ScriptableObject JSON)
// and makes blank placeholders for media the project does not ship.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal static class AssetStore
    {
        private static readonly string[] _textExtensions = { ".json", ".txt", ".bytes", ".csv", ".xml" };
        private static readonly Dictionary<(string, Type), Object> _cache = new Dictionary<(string, Type), Object>();
        private static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

        private static string Full(string path)
        {
            return Path.Combine(EngineLoop.AssetsRoot, path.Replace('\\', '/').TrimStart('/'));
        }

        internal static bool Exists(string path)
        {
            string full = Full(path);
            return File.Exists(full) || File.Exists(full + ".prefab.json") || File.Exists(full + ".asset.json")
                || _textExtensions.Any(e => File.Exists(full + e));
        }

        internal static Object Load(string path, Type type)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            type ??= typeof(Object);
            if (_cache.TryGetValue((path, type), out Object cached) && cached)
            {
                return cached;
            }
            Object asset = LoadUncached(path, type);
            if (asset != null)
            {
                _cache[(path, type)] = asset;
            }
            return asset;
        }

        private static Object LoadUncached(string path, Type type)
        {
            string full = Full(path);
            bool wantsObject = type == typeof(Object);
            if ((wantsObject || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) && File.Exists(full + ".prefab.json"))
            {
                // Prefabs are read from JSON files and built into GameObjects, whereas Unity loads
                // them from its serialized asset data.
                GameObject prefab = BuildPrefab(JObject.Parse(File.ReadAllText(full + ".prefab.json")), null, true);
                return typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : prefab;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                string file = new[] { full + ".asset.json", full + ".json" }.FirstOrDefault(File.Exists);
                if (file != null)
                {
                    return LoadScriptableObject(file, type, path);
                }
            }
            if (wantsObject || type == typeof(TextAsset))
            {
                string file = _textExtensions.Select(e => full + e).Concat(new[] { full }).FirstOrDefault(File.Exists);
                if (file != null)
                {
                    return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(path) };
                }
                return null;
            }
            if (FieldSerializer.IsStandIn(type) && !type.IsAbstract && type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)
                && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                // A type with a parameterless constructor gets a blank object named after its path
                // even when no file exists; Unity's Resources.Load returns null when no asset is
                // found at the path.
                return Placeholder(path, type, full);
            }
            return null;
        }

        private static Object LoadScriptableObject(string file, Type type, string path)
        {
            // A field typed by an abstract asset class (e.g. PlayableAsset) reads the asset's own class from its "type".
            if (type.IsAbstract)
            {
                type = FindType((string)JObject.Parse(File.ReadAllText(file))["type"]) ?? type;
            }
            ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.name = Path.GetFileName(path);
            JsonConvert.PopulateObject(File.ReadAllText(file), instance, FieldSerializer.Settings);
            // As Unity's serializer: a serialized field of a [Serializable] class is never null (e.g. an empty AssetReference).
            foreach (FieldInfo field in FieldSerializer.Fields(type).Where(f => f.GetValue(instance) == null && f.FieldType.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Object).IsAssignableFrom(f.FieldType) && f.FieldType.GetConstructor(Type.EmptyTypes) != null))
            {
                field.SetValue(instance, Activator.CreateInstance(field.FieldType));
            }
            (instance as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            Messages.CallPlain(instance, "Awake");
            Messages.CallPlain(instance, "OnEnable");
            return instance;
        }

        // A blank media object named after its key; a length (seconds) comes from <path>.json {"length": n}, else 1.
        private static Object Placeholder(string path, Type type, string full)
        {
            Object placeholder = (Object)Activator.CreateInstance(type, true);
            placeholder.name = Path.GetFileName(path);
            double length = 1.0;
            if (File.Exists(full + ".json") && JObject.Parse(File.ReadAllText(full + ".json"))["length"] is JToken token)
            {
                length = (double)token;
            }
            foreach (string name in new[] { "length", "_length", "duration", "_duration" })
            {
                MemberInfo member = FieldSerializer.FindMember(type, name);
                Type memberType = member == null ? null : FieldSerializer.MemberType(member);
                if (memberType == typeof(float) || memberType == typeof(double))
                {
                    FieldSerializer.SetMember(placeholder, member, System.Convert.ChangeType(length, memberType));
                    break;
                }
            }
            // An animator controller's states (name, tag, length, loop, next, triggers) come from <path>.json {"states": [...]}.
            if (placeholder is RuntimeAnimatorController controller && File.Exists(full + ".json")
                && JObject.Parse(File.ReadAllText(full + ".json"))["states"] is JArray states)
            {
                controller._states.AddRange(states.ToObject<List<RuntimeAnimatorController.State>>());
            }
            // Its declared parameters (names) come from the same file's "parameters": [...].
            if (placeholder is RuntimeAnimatorController declared && File.Exists(full + ".json")
                && JObject.Parse(File.ReadAllText(full + ".json"))["parameters"] is JArray parameters)
            {
                declared._parameters.AddRange(parameters.Select(p => new AnimatorControllerParameter { name = (string)p }));
            }
            return placeholder;
        }

        // ---- prefabs and scene roots ----

        internal static GameObject BuildPrefab(JObject entry, Transform parent)
        {
            return BuildPrefab(entry, parent, false);
        }

        private static GameObject BuildPrefab(JObject entry, Transform parent, bool asAsset)
        {
            GameObject root;
            GameObject._suspend++;
            try
            {
                List<(Component component, JObject fields)> pending = new List<(Component, JObject)>();
                root = BuildObject(entry, parent, pending);
                foreach ((Component component, JObject fields) in pending)
                {
                    foreach (JProperty field in fields.Properties())
                    {
                        SetField(component, field.Name, field.Value, root);
                    }
                }
                if (asAsset)
                {
                    foreach (Transform t in root._transform.SelfAndDescendants())
                    {
                        t.gameObject._isAsset = true;
                        GameObject.All.Remove(t.gameObject);
                    }
                }
            }
            finally
            {
                GameObject._suspend--;
            }
            root.RefreshActivation();
            return root;
        }

        private static GameObject BuildObject(JObject entry, Transform parent, List<(Component, JObject)> pending)
        {
            GameObject go = new GameObject((string)entry["name"] ?? "GameObject");
            if (parent != null)
            {
                go._transform.SetParent(parent, false);
            }
            if (entry["active"] is JToken active && active.Type == JTokenType.Boolean && !(bool)active)
            {
                go.SetActive(false);
            }
            foreach (JToken component in entry["components"] ?? new JArray())
            {
                string typeName = component.Type == JTokenType.String ? (string)component : (string)component["type"];
                Type type = FindType(typeName);
                if (type == null)
                {
                    Debug.LogWarning("[AssetStore] unknown component type " + typeName + " on " + go.name);
                    continue;
                }
                Component added = go.AddComponent(type);
                if (added != null && component is JObject o && o["fields"] is JObject fields)
                {
                    pending.Add((added, fields));
                }
            }
            foreach (JObject child in (entry["children"] ?? new JArray()).OfType<JObject>())
            {
                BuildObject(child, go._transform, pending);
            }
            return go;
        }

        internal static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            lock (_types)
            {
                if (!_types.TryGetValue(name, out Type found))
                {
                    IEnumerable<Type> all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a =>
                    {
                        try
                        {
                            return a.GetTypes();
                        }
                        catch (ReflectionTypeLoadException e)
                        {
                            return e.Types.Where(t => t != null);
                        }
                    });
                    found = all.FirstOrDefault(t => t.FullName == name || t.FullName?.Replace('+', '.') == name)
                        ?? all.FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t));
                    if (found != null)
                    {
                        _types[name] = found;
                    }
                }
                return found;
            }
        }

        private static void SetField(Component component, string name, JToken value, GameObject root)
        {
            MemberInfo member = FieldSerializer.FindMember(component.GetType(), name);
            if (member == null)
            {
                Debug.LogWarning("[AssetStore] " + component.GetType().Name + " has no field " + name);
                return;
            }
            Type type = FieldSerializer.MemberType(member);
            FieldSerializer.SetMember(component, member, Convert(value, type, root));
        }

        private static object Convert(JToken value, Type type, GameObject root)
        {
            if (value.Type == JTokenType.String && ((string)value).StartsWith("@"))
            {
                return Reference(((string)value).Substring(1), type, root);
            }
            if (value.Type == JTokenType.String && typeof(Object).IsAssignableFrom(type))
            {
                return Load((string)value, type); // an asset path, as in the ScriptableObject files
            }
            // A plain serializable class holding references (e.g. a list of {"Count": 3, "Parent": "@A/B"}): filled member by member.
            if (value is JObject entry && !typeof(Object).IsAssignableFrom(type) && HasReference(entry))
            {
                object instance = Activator.CreateInstance(type, true);
                foreach (JProperty property in entry.Properties())
                {
                    MemberInfo member = FieldSerializer.FindMember(type, property.Name);
                    if (member != null)
                    {
                        FieldSerializer.SetMember(instance, member, Convert(property.Value, FieldSerializer.MemberType(member), root));
                    }
                }
                return instance;
            }
            Type element = FieldSerializer.ElementType(type);
            if (value is JArray array && element != null && (array.Any(HasReference) || typeof(Object).IsAssignableFrom(element)))
            {
                IList items = type.IsArray ? Array.CreateInstance(element, array.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < array.Count; i++)
                {
                    object item = Convert(array[i], element, root);
                    if (type.IsArray)
                    {
                        items[i] = item;
                    }
                    else
                    {
                        items.Add(item);
                    }
                }
                return items;
            }
            return value.ToObject(type, JsonSerializer.Create(FieldSerializer.Settings));
        }

        private static bool HasReference(JToken value)
        {
            return value is JContainer container
                ? container.Descendants().Any(HasReference)
                : value.Type == JTokenType.String && ((string)value).StartsWith("@");
        }

        // "@" is the root, "@A/B" the object at that path under it; the field gets the object, its transform or a component.
        private static object Reference(string path, Type type, GameObject root)
        {
            Transform target = path.Length == 0 ? root._transform : root._transform.Find(path);
            if (target == null)
            {
                Debug.LogWarning("[AssetStore] no object at @" + path + " under " + root.name);
                return null;
            }
            if (type == typeof(GameObject) || type == typeof(Object) || type == typeof(object))
            {
                return target.gameObject;
            }
            return target.gameObject.GetComponent(type);
        }

        internal static void Clear()
        {
            _cache.Clear();
        }
    }
}
