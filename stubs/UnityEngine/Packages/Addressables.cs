// Stand-in for UnityEngine.AddressableAssets: keys resolve to files under Assets/Addressables through the asset store;
// catalogs (JSON files listing keys, with labels) add keys and labels. Operations end on a later frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.Networking;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace UnityEngine.AddressableAssets.ResourceLocators
{
    public interface IResourceLocator
    {
        string LocatorId { get; }
        IEnumerable<object> Keys { get; }
        bool Locate(object key, Type type, out IList<IResourceLocation> locations);
    }

    public class ResourceLocationMap : IResourceLocator
    {
        public ResourceLocationMap(string id, int capacity = 0)
        {
            LocatorId = id;
            Locations = new Dictionary<object, IList<IResourceLocation>>(capacity);
        }

        public string LocatorId { get; private set; }

        public Dictionary<object, IList<IResourceLocation>> Locations { get; private set; }

        public IEnumerable<object> Keys
        {
            get { return Locations.Keys; }
        }

        public bool Locate(object key, Type type, out IList<IResourceLocation> locations)
        {
            locations = null;
            if (key == null || !Locations.TryGetValue(key, out IList<IResourceLocation> all))
            {
                return false;
            }
            locations = all.Where(l => type == null || l.ResourceType == null || type.IsAssignableFrom(l.ResourceType)).ToList();
            return locations.Count > 0;
        }

        // Catalog format: {"keys": ["Key", {"key": "Key2", "labels": ["a"], "path": "Folder/File", "type": "GameObject"}]}
        // ("path" is the file under Assets/Addressables, default the key; "type" is a type name, default from the file).
        internal static ResourceLocationMap Parse(string id, string json)
        {
            ResourceLocationMap map = new ResourceLocationMap(id);
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                if (document.RootElement.TryGetProperty("keys", out JsonElement keys))
                {
                    foreach (JsonElement entry in keys.EnumerateArray())
                    {
                        map.Add(entry.ValueKind == JsonValueKind.String ? entry.GetString() : Text(entry, "key"),
                            Text(entry, "path"), Text(entry, "type"),
                            entry.ValueKind == JsonValueKind.Object && entry.TryGetProperty("labels", out JsonElement labels)
                                ? labels.EnumerateArray().Select(l => l.GetString()).ToList()
                                : null);
                    }
                }
            }
            return map;
        }

        private static string Text(JsonElement entry, string name)
        {
            return entry.ValueKind == JsonValueKind.Object && entry.TryGetProperty(name, out JsonElement value) ? value.GetString() : null;
        }

        private void Add(string key, string path, string typeName, List<string> labels)
        {
            if (string.IsNullOrEmpty(key))
            {
                return;
            }
            path ??= key;
            Type type = typeName != null
                ? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetTypes().FirstOrDefault(t => t.FullName == typeName || t.Name == typeName)).FirstOrDefault(t => t != null)
                : File.Exists(Path.Combine(EngineLoop.AssetsRoot, Addressables.Folder, path + ".prefab.json")) ? typeof(GameObject) : null;
            ResourceLocation location = new ResourceLocation(key, path, type, labels);
            foreach (string name in new[] { key }.Concat(location.Labels).Distinct())
            {
                if (!Locations.TryGetValue(name, out IList<IResourceLocation> list))
                {
                    Locations[name] = list = new List<IResourceLocation>();
                }
                list.Add(location);
            }
        }
    }
}

namespace UnityEngine.AddressableAssets
{
    public class InvalidKeyException : Exception
    {
        public InvalidKeyException(object key, Type type) : base("No Location found for Key=" + key + ", Type=" + type)
        {
            Key = key;
        }

        public object Key { get; private set; }
    }

    public static class Addressables
    {
        internal const string Folder = "Addressables";
        private static readonly List<IResourceLocator> _locators = new List<IResourceLocator>();
        private static ResourceLocationMap _local;
        private static string _localRoot;

        public enum MergeMode
        {
            None = 0,
            UseFirst = 0,
            Union = 1,
            Intersection = 2
        }

        public static IEnumerable<IResourceLocator> ResourceLocators
        {
            get { return new IResourceLocator[] { Local }.Concat(_locators).ToList(); }
        }

        // The project's own catalog: Assets/Addressables/catalog.json when present (keys without an entry still load).
        private static ResourceLocationMap Local
        {
            get
            {
                if (_local == null || _localRoot != EngineLoop.AssetsRoot)
                {
                    _localRoot = EngineLoop.AssetsRoot;
                    string file = Path.Combine(_localRoot, Folder, "catalog.json");
                    _local = File.Exists(file)
                        ? ResourceLocationMap.Parse("AddressablesMainContentCatalog", File.ReadAllText(file))
                        : new ResourceLocationMap("AddressablesMainContentCatalog");
                }
                return _local;
            }
        }

        public static void AddResourceLocator(IResourceLocator locator, string localCatalogHash = null, IResourceLocation remoteCatalogLocation = null)
        {
            // The catalog hash and the remote catalog location are ignored in this stub, whereas
            // Unity keeps them with the locator to check for catalog updates.
            _locators.Add(locator);
        }

        public static void RemoveResourceLocator(IResourceLocator locator)
        {
            _locators.Remove(locator);
        }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            return Load<TObject>(key);
        }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(IResourceLocation location)
        {
            return Load<TObject>(location);
        }

        private static AsyncOperationHandle<TObject> Load<TObject>(object key)
        {
            return new AsyncOperationHandle<TObject>(OperationState.Start(() =>
            {
                IResourceLocation location = key as IResourceLocation ?? Locate(KeyOf(key), typeof(TObject)).FirstOrDefault();
                string path = location?.InternalId ?? KeyOf(key);
                Object asset = string.IsNullOrEmpty(path) ? null : AssetStore.Load(Folder + "/" + path, typeof(TObject));
                if (!(asset is TObject))
                {
                    throw new InvalidKeyException(location?.PrimaryKey ?? key, typeof(TObject));
                }
                return asset;
            }));
        }

        public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(object key, LoadSceneMode loadMode = LoadSceneMode.Single, bool activateOnLoad = true, int priority = 100)
        {
            // Unity resolves a scene key through its catalogs, but this stub takes the file name
            // before its first dot as the scene name, so "Levels/Intro.unity" gives "Intro". This
            // stub also does not pass on activateOnLoad or priority.
            string sceneName = Path.GetFileName(KeyOf(key) ?? string.Empty).Split('.')[0];
            AsyncOperation loading = null;
            return new AsyncOperationHandle<SceneInstance>(OperationState.Start(() =>
            {
                loading = SceneManager.LoadSceneAsync(sceneName, loadMode);
                if (loading == null)
                {
                    throw new InvalidKeyException(key, typeof(SceneInstance));
                }
                TaskCompletionSource<object> done = new TaskCompletionSource<object>();
                loading.completed += _ => done.TrySetResult(new SceneInstance { Scene = SceneManager.GetSceneByName(sceneName) });
                return done.Task;
            }));
        }

        public static AsyncOperationHandle<IList<IResourceLocation>> LoadResourceLocationsAsync(IEnumerable keys, MergeMode mode, Type type = null)
        {
            List<List<IResourceLocation>> found = keys.Cast<object>().Select(k => Locate(KeyOf(k), type)).ToList();
            return new AsyncOperationHandle<IList<IResourceLocation>>(OperationState.Start(() =>
            {
                IEnumerable<IResourceLocation> result = found.Count == 0 ? Enumerable.Empty<IResourceLocation>()
                    : mode == MergeMode.Union ? found.SelectMany(l => l).Distinct()
                    : mode == MergeMode.Intersection ? found.Skip(1).Aggregate((IEnumerable<IResourceLocation>)found[0], (all, next) => all.Intersect(next))
                    : found.FirstOrDefault(l => l.Count > 0) ?? new List<IResourceLocation>();
                return result.ToList();
            }));
        }

        public static AsyncOperationHandle<IResourceLocator> LoadContentCatalogAsync(string catalogPath, string providerSuffix = null)
        {
            return LoadContentCatalogAsync(catalogPath, false, providerSuffix);
        }

        // An http(s) URL is downloaded; anything else is a file (absolute, file://, or relative to Assets/).
        public static AsyncOperationHandle<IResourceLocator> LoadContentCatalogAsync(string catalogPath, bool autoReleaseHandle, string providerSuffix = null)
        {
            OperationState state = OperationState.Start(async () =>
            {
                string json;
                if (Uri.TryCreate(catalogPath, UriKind.Absolute, out Uri uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                {
                    json = await UnityWebRequest._http.GetStringAsync(uri);
                }
                else
                {
                    string file = uri != null && uri.IsFile ? uri.LocalPath : Path.Combine(EngineLoop.AssetsRoot, catalogPath);
                    json = File.ReadAllText(file);
                }
                return ResourceLocationMap.Parse(catalogPath, json);
            }, map => _locators.Add((IResourceLocator)map));
            if (autoReleaseHandle)
            {
                state.AddCompleted(null, () => state._released = true);
            }
            return new AsyncOperationHandle<IResourceLocator>(state);
        }

        // Everything is local, so there is nothing to download.
        public static AsyncOperationHandle DownloadDependenciesAsync(object key, bool autoReleaseHandle = false)
        {
            return Done(null, autoReleaseHandle);
        }

        public static AsyncOperationHandle DownloadDependenciesAsync(IList<IResourceLocation> locations, bool autoReleaseHandle = false)
        {
            return Done(null, autoReleaseHandle);
        }

        public static AsyncOperationHandle<long> GetDownloadSizeAsync(IEnumerable keys)
        {
            // Always reports zero bytes in this stub, whereas Unity sums the sizes of the remote
            // bundles the keys still need.
            return new AsyncOperationHandle<long>(OperationState.Start(() => 0L));
        }

        /// <summary>
        /// Does nothing in this stub, whereas Unity releases the loaded asset by lowering its
        /// reference count.
        /// </summary>
        public static void Release<TObject>(TObject obj)
        {
        }

        public static void Release<TObject>(AsyncOperationHandle<TObject> handle)
        {
            Release((AsyncOperationHandle)handle);
        }

        public static void Release(AsyncOperationHandle handle)
        {
            if (!handle.IsValid())
            {
                Debug.LogError("Addressables.Release was called on an invalid operation handle.");
                return;
            }
            // Only marks the operation as released in this stub, whereas Unity also lowers the
            // asset's reference count and can unload the asset when that count reaches zero.
            handle._op._released = true;
        }

        private static AsyncOperationHandle Done(object result, bool autoReleaseHandle)
        {
            OperationState state = OperationState.Start(() => result);
            if (autoReleaseHandle)
            {
                state.AddCompleted(null, () => state._released = true);
            }
            return new AsyncOperationHandle(state);
        }

        internal static string KeyOf(object key)
        {
            switch (key)
            {
                case null:
                    return null;
                case AssetReference reference:
                    return reference.RuntimeKey?.ToString();
                case IResourceLocation location:
                    return location.PrimaryKey;
                default:
                    return Convert.ToString(key, CultureInfo.InvariantCulture);
            }
        }

        // The catalogs' locations for a key or label; a key with no entry but a file gets a location of its own.
        private static List<IResourceLocation> Locate(string key, Type type)
        {
            List<IResourceLocation> found = new List<IResourceLocation>();
            if (string.IsNullOrEmpty(key))
            {
                return found;
            }
            foreach (IResourceLocator locator in ResourceLocators)
            {
                if (locator.Locate(key, type, out IList<IResourceLocation> locations))
                {
                    found.AddRange(locations.Where(l => !found.Contains(l)));
                }
            }
            if (found.Count == 0 && AssetStore.Exists(Folder + "/" + key))
            {
                found.Add(new ResourceLocation(key, key, null, null));
            }
            return found;
        }
    }

    // A field holding an asset key; in the asset JSON files it is written as the key string.
    [Serializable]
    [TypeConverter(typeof(AssetReferenceConverter))]
    public class AssetReference
    {
        [SerializeField] private string m_AssetGUID = string.Empty;
        private AsyncOperationHandle _operation;

        public AssetReference()
        {
        }

        public AssetReference(string guid)
        {
            m_AssetGUID = guid;
        }

        public virtual object RuntimeKey
        {
            // The stored string is the load key itself in this stub, whereas Unity's references
            // hold a GUID that its catalog maps to the asset.
            get { return m_AssetGUID; }
        }

        public virtual string AssetGUID
        {
            get { return m_AssetGUID; }
        }

        public AsyncOperationHandle OperationHandle
        {
            get { return _operation; }
        }

        public virtual Object Asset
        {
            get { return _operation.IsValid() ? _operation.Result as Object : null; }
        }

        public virtual bool RuntimeKeyIsValid()
        {
            // Any non-empty string passes in this stub, whereas Unity also requires the key to
            // parse as a GUID.
            return !string.IsNullOrEmpty(m_AssetGUID);
        }

        public bool IsValid()
        {
            return _operation.IsValid();
        }

        // Addressables logs an error when a reference is loaded twice; the running load is handed back here.
        public virtual AsyncOperationHandle<TObject> LoadAssetAsync<TObject>()
        {
            if (_operation.IsValid())
            {
                Debug.LogError("Attempting to load AssetReference that has already been loaded. Handle is exposed through getter OperationHandle");
                return new AsyncOperationHandle<TObject>(_operation._op);
            }
            AsyncOperationHandle<TObject> handle = Addressables.LoadAssetAsync<TObject>(RuntimeKey);
            _operation = handle;
            return handle;
        }

        public virtual void ReleaseAsset()
        {
            if (_operation.IsValid())
            {
                Addressables.Release(_operation);
            }
            _operation = default;
        }

        public override string ToString()
        {
            return "[" + m_AssetGUID + "]";
        }
    }

    [Serializable]
    public class AssetReferenceT<TObject> : AssetReference where TObject : Object
    {
        public AssetReferenceT(string guid) : base(guid)
        {
        }
    }

    // Lets JSON (and any TypeConverter user) turn a key string into an AssetReference of the field's type.
    internal sealed class AssetReferenceConverter : TypeConverter
    {
        private readonly Type _type;

        public AssetReferenceConverter(Type type)
        {
            _type = type;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return value is string key ? Activator.CreateInstance(_type, key) : base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            return destinationType == typeof(string) && value is AssetReference reference ? reference.AssetGUID : base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
