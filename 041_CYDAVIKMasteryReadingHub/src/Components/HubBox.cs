/*
 * Shows one hub activity's cover art on a box in the scene and reports clicks on that box. The
 * controller sets Cid, AddressableKey, CatalogUrl and BoxType, then hands over a manipulative
 * through SetManipulative and a callback through AddListener. LoadAndSetBoxArt loads the catalog,
 * fetches the texture and puts it on either the game mesh or the book mesh, hiding the other one.
 * A click on the manipulative is passed to the stored callback along with the box itself. On
 * destroy, the click listener is removed and the catalog is unloaded.
 */
using System;
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.ApplicationContentLoading;
using CYDAVIK.Mastery.ManipulativeInputColliderEventSystem.Interfaces;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using Zenject;

namespace CYDAVIK.MasteryReadingHub.Components
{
    internal class HubBox : MonoBehaviour
    {
        /// <summary>
        /// Once art is set, only one of these two meshes stays active; SetBoxArt picks which one
        /// from BoxType.
        /// </summary>
        [SerializeField] private MeshRenderer _gameBoxMesh;
        [SerializeField] private MeshRenderer _bookBoxMesh;
        /// <summary>
        /// The Cid setter writes into this text, but Start hides its object, so the text stays
        /// invisible unless something reactivates it.
        /// </summary>
        [SerializeField] private TextMeshPro _cidDebugText;

        private string _cid;
        private CatalogLoader _catalogLoader;
        private AddressableLoader _addressableLoader;
        private IManipulativeObject _manipulative;
        private Action<HubBox> _callback;
        
        public string Cid
        {
            get => _cid;
            set
            {
                // The setter also copies the value into the debug text, so _cidDebugText must be
                // assigned before Cid is set.
                _cid = value;
                _cidDebugText.text = _cid;
            }
        }
        public string AddressableKey { get; set; }
        
        public string CatalogUrl { get; set; }
        
        public string BoxType { get; set; }

        [Inject]
        private void InjectDependencies(CatalogLoader catalogLoader, AddressableLoader addressableLoader)
        {
            _catalogLoader = catalogLoader;
            _addressableLoader = addressableLoader;
        }

        public void Start()
        {
            _cidDebugText.gameObject.SetActive(false);
        }
        
        /// <summary>
        /// Reads and writes go straight to the manipulative, so SetManipulative has to run before
        /// this property is used.
        /// </summary>
        public bool Interactable { get => _manipulative.Interactable; set => _manipulative.Interactable = value; }

        public void SetManipulative(IManipulativeObject manipulative)
        {
            _manipulative = manipulative;
            _manipulative.AddClickListener(OnManipulativeClick);
        }

        public void AddListener(Action<HubBox> callback)
        {
            // Replaces rather than adds, so only the last callback given is invoked on click.
            _callback = callback;
        }

        public async UniTask LoadAndSetBoxArt()
        {
            try
            {
                // The catalog is loaded first so that AddressableKey can be resolved against it.
                await _catalogLoader.LoadCatalog(CatalogUrl, false);
                var texture = await _addressableLoader.LoadAssetAsync<Texture>(AddressableKey);
                SetBoxArt(texture);
                // The box becomes clickable only after its art has loaded and been applied.
                Interactable = true;
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                // A failure in loading or applying is logged, then rethrown as a new exception
                // naming the key and the catalog, and the caller decides how to continue.
                throw new Exception($"Could not load addressable {AddressableKey} from catalog {CatalogUrl}");
            }
        }

        private void SetBoxArt(Texture texture)
        {
            // "game" and "video" must match exactly, while any type containing "book" picks the
            // book mesh, and every other type falls back to the game mesh with a warning.
            if (BoxType.Equals("game") || BoxType.Equals("video"))
            {
                _gameBoxMesh.material.SetTexture("_BaseMap", texture);
                _bookBoxMesh.gameObject.SetActive(false);
            }
            else if (BoxType.Contains("book"))
            {
                _bookBoxMesh.material.SetTexture("_BaseMap", texture);
                _gameBoxMesh.gameObject.SetActive(false);
            }
            else
            {
                Debug.LogWarning($"Unknown box type for CID {Cid} - defaulting to game box mesh.");
                _gameBoxMesh.material.SetTexture("_BaseMap", texture);
                _bookBoxMesh.gameObject.SetActive(false);
            }
        }

        private void OnManipulativeClick(GameObject gameObject)
        {
            _callback?.Invoke(this);
        }
        
        private void OnDestroy()
        {
            _manipulative?.RemoveClickListener(OnManipulativeClick);
            // This matches the LoadCatalog call in LoadAndSetBoxArt and uses the same URL and
            // flag.
            _catalogLoader.UnloadCatalog(CatalogUrl, false);
        }
    }
}
