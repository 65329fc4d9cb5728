// Stand-in for UnityEngine.SceneManagement: scenes built from Assets/Scenes/<Name>.scene.json through AssetStore.BuildPrefab.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    internal sealed class SceneData
    {
        internal int handle;
        internal string name;
        internal bool isLoaded;
    }

    public struct Scene
    {
        private readonly int _handle;

        internal Scene(int handle)
        {
            _handle = handle;
        }

        internal int handle
        {
            get { return _handle; }
        }

        private SceneData Data
        {
            get { return SceneManager.Get(_handle); }
        }

        public string name
        {
            get { return Data?.name; }
        }

        public bool isLoaded
        {
            get { return Data?.isLoaded ?? false; }
        }

        public bool IsValid()
        {
            return Data != null;
        }

        public GameObject[] GetRootGameObjects()
        {
            int handle = _handle;
            return GameObject.All.Where(g => g._transform._parent == null && g._sceneHandle == handle).ToArray();
        }

        public static bool operator ==(Scene lhs, Scene rhs)
        {
            return lhs._handle == rhs._handle;
        }

        public static bool operator !=(Scene lhs, Scene rhs)
        {
            return lhs._handle != rhs._handle;
        }

        public override bool Equals(object other)
        {
            return other is Scene s && s._handle == _handle;
        }

        public override int GetHashCode()
        {
            return _handle;
        }
    }

    public class SceneManager
    {
        private static readonly List<SceneData> _scenes = new List<SceneData>();
        private static SceneData _active;
        private static SceneData _building;
        private static int _nextHandle;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        // Raised when a loaded scene's objects exist but before any of them wakes (Zenject's scene context injects them here).
        internal static event UnityAction<Scene> sceneBuilt;

        internal static readonly SceneData DontDestroyScene = new SceneData { handle = -1, name = "DontDestroyOnLoad", isLoaded = true };

        private static SceneData Active
        {
            get { return _active ??= NewScene("Main"); }
        }

        // The scene a new GameObject goes into.
        internal static int ActiveHandle
        {
            get { return (_building ?? Active).handle; }
        }

        public static int sceneCount
        {
            get
            {
                _ = Active;
                return _scenes.Count;
            }
        }

        internal static SceneData Get(int handle)
        {
            return handle == DontDestroyScene.handle ? DontDestroyScene : _scenes.FirstOrDefault(s => s.handle == handle);
        }

        private static SceneData NewScene(string name)
        {
            SceneData scene = new SceneData { handle = ++_nextHandle, name = name, isLoaded = true };
            _scenes.Add(scene);
            return scene;
        }

        public static Scene GetActiveScene()
        {
            return new Scene(Active.handle);
        }

        public static Scene GetSceneByName(string name)
        {
            SceneData scene = _scenes.FirstOrDefault(s => s.name == name);
            return new Scene(scene?.handle ?? 0);
        }

        public static bool SetActiveScene(Scene scene)
        {
            SceneData data = Get(scene.handle);
            if (data == null || !data.isLoaded || data == DontDestroyScene)
            {
                return false;
            }
            _active = data;
            return true;
        }

        public static void LoadScene(string sceneName)
        {
            // Unlike Unity's LoadScene, which finishes the load in the next frame, the scene is
            // built at once, so code after the call already sees it.
            LoadNow(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            LoadNow(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return AsyncOperation.NextFrame(() => LoadNow(sceneName, mode));
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return UnloadSceneAsync(GetSceneByName(sceneName));
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // Unity will not unload the last loaded scene. Here Unload goes ahead, and the next
            // read of the active scene then makes a fresh scene named Main.
            return AsyncOperation.NextFrame(() => Unload(Get(scene.handle)));
        }

        // Loads a scene now: its root objects are built from Assets/Scenes/<name>.scene.json ({"roots":[...]}).
        internal static Scene LoadNow(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData loaded in _scenes.ToList())
                {
                    Unload(loaded);
                }
            }
            SceneData scene = NewScene(sceneName);
            if (mode == LoadSceneMode.Single || _active == null)
            {
                _active = scene;
            }
            string file = Path.Combine(EngineLoop.AssetsRoot, "Scenes", sceneName + ".scene.json");
            if (File.Exists(file))
            {
                // Every root exists before the first Awake runs (the first root awakes first).
                List<GameObject> roots = new List<GameObject>();
                SceneData previous = _building;
                _building = scene;
                GameObject._suspend++;
                try
                {
                    foreach (JObject root in JObject.Parse(File.ReadAllText(file))["roots"]?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
                    {
                        roots.Add(AssetStore.BuildPrefab(root, null));
                    }
                }
                finally
                {
                    _building = previous;
                    GameObject._suspend--;
                }
                sceneBuilt?.Invoke(new Scene(scene.handle));
                foreach (GameObject root in roots)
                {
                    root.RefreshActivation();
                }
            }
            else
            {
                // Unity refuses a scene missing from the build settings and logs an error. Here a
                // missing file still gives a new, loaded, empty scene that sceneLoaded reports.
                Debug.Log("[SceneManager] scene " + sceneName + " has no file " + file + "; loaded empty");
            }
            Scene result = new Scene(scene.handle);
            sceneLoaded?.Invoke(result, mode);
            return result;
        }

        private static void Unload(SceneData scene)
        {
            if (scene == null || !scene.isLoaded || scene == DontDestroyScene)
            {
                return;
            }
            Scene s = new Scene(scene.handle);
            foreach (GameObject root in s.GetRootGameObjects())
            {
                Object.DestroyImmediate(root);
            }
            scene.isLoaded = false;
            _scenes.Remove(scene);
            if (_active == scene)
            {
                _active = _scenes.FirstOrDefault();
            }
            sceneUnloaded?.Invoke(s);
        }

        internal static void ResetScenes()
        {
            _scenes.Clear();
            _active = null;
            _building = null;
            sceneLoaded = null;
            sceneUnloaded = null;
            sceneBuilt = null;
        }
    }
}
