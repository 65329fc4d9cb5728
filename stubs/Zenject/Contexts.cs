// Stand-in for Zenject's contexts: ProjectContext (the root container; runs a SceneContext for each scene SceneManager loads), SceneContext (installs a scene's MonoInstallers and injects its objects) and ZenAutoInjecter.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zenject
{
    internal sealed class ProjectContext
    {
        private static ProjectContext _instance;

        /// <summary>Created on first use; from then on every scene SceneManager loads gets its SceneContext (subscribed again on each use, as a reset of the engine clears the event).</summary>
        internal static ProjectContext Instance
        {
            get
            {
                SceneManager.sceneLoaded -= OnSceneLoaded;
                SceneManager.sceneLoaded += OnSceneLoaded;
                SceneManager.sceneBuilt -= OnSceneBuilt;
                SceneManager.sceneBuilt += OnSceneBuilt;
                return _instance ?? (_instance = new ProjectContext());
            }
        }

        internal DiContainer Container { get; } = new DiContainer();

        // As Zenject's SceneContext wakes first: the scene's objects are injected before their Awake and OnEnable.
        private static void OnSceneBuilt(Scene scene)
        {
            OnSceneLoaded(scene, LoadSceneMode.Single);
        }

        private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            GameObject[] roots = scene.GetRootGameObjects();
            if (roots.Length > 0 && !roots.Any(r => r.GetComponent<SceneContext>() != null))
            {
                SceneContext.Run(roots);
            }
        }
    }

    /// <summary>
    /// The container of one scene. Its parent is the first scene's container (the shell, which the host runs first), or the
    /// project container for the first scene, so scenes loaded later resolve the shell's services.
    /// Destroying the GameObject it sits on (the first root) disposes the container.
    /// </summary>
    internal sealed class SceneContext : MonoBehaviour
    {
        private static readonly List<SceneContext> _contexts = new List<SceneContext>();

        internal DiContainer Container { get; private set; }

        /// <summary>Runs the MonoInstallers found on the roots, injects every MonoBehaviour under them, then creates the NonLazy bindings.</summary>
        internal static SceneContext Run(IEnumerable<GameObject> roots)
        {
            List<GameObject> rootList = roots.ToList();
            ProjectContext project = ProjectContext.Instance; // also hooks later scene loads
            DiContainer parent = FirstContainer() ?? project.Container;
            SceneContext context = rootList[0].AddComponent<SceneContext>();
            context.Container = new DiContainer(parent);
            _contexts.Add(context);

            List<MonoBehaviour> behaviours = rootList.SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>(true)).ToList();
            foreach (MonoInstallerBase installer in behaviours.OfType<MonoInstallerBase>())
            {
                installer.SetContainer(context.Container);
                installer.InstallBindings();
            }
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !(b is MonoInstallerBase)))
            {
                if (behaviour is ZenAutoInjecter autoInjecter)
                {
                    autoInjecter.Injected = true;
                }
                context.Container.QueueForInjectWhileInstalling(behaviour);
            }
            context.Container.ResolveRoots();
            return context;
        }

        /// <summary>The container of the scene the object is in (null when that scene has none).</summary>
        internal static DiContainer ContainerFor(GameObject gameObject)
        {
            _contexts.RemoveAll(c => c == null);
            SceneContext context = _contexts.FirstOrDefault(c => c.gameObject.scene == gameObject.scene);
            return context?.Container;
        }

        internal static DiContainer FirstContainer()
        {
            _contexts.RemoveAll(c => c == null);
            return _contexts.Count > 0 ? _contexts[0].Container : null;
        }

        private void OnDestroy()
        {
            Container?.Dispose();
        }
    }

    /// <summary>
    /// Injects its GameObject (and children) from its scene's container when it wakes. In a scene that is still loading
    /// (no container yet) the scene's own run injects it; if nothing has by Start, the first scene's container does.
    /// </summary>
    public sealed class ZenAutoInjecter : MonoBehaviour
    {
        internal bool Injected;

        private void Awake()
        {
            Inject(SceneContext.ContainerFor(gameObject));
        }

        private void Start()
        {
            Inject(SceneContext.FirstContainer());
        }

        private void Inject(DiContainer container)
        {
            if (!Injected && container != null)
            {
                container.InjectGameObject(gameObject);
            }
        }
    }
}
