/*
 * Loads every themed prefab tagged with all given addressable labels, instantiates each hidden
 * under an anchor, and shows one at random on request. CreateVFX must create at least one instance
 * before Activate does anything beyond logging a warning. Activate never hides other instances,
 * and Dispose only clears references and lists without destroying any instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.AddressableLoadingFramework.Factories;
using CYDAVIK.ThemeService;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.ResourceLocations;
using Object = UnityEngine.Object;

namespace CYDAVIK.TemplatesFeedback.Internal
{
    internal class ThemedVfxProcessor : IDisposable
    {
        private List<string>   _labels;
        private Transform      _anchor;
        private ThemeService.ThemeService  _themeService;
        private GameObjectFactory   _gameObjectFactory;
        private List<GameObject> _instancedGameObjects;
        
        private IList<IResourceLocation> _availableVFX;

        internal ThemedVfxProcessor(ThemeService.ThemeService themeService, GameObjectFactory gameObjectFactory)
        {
            _themeService = themeService;
            _gameObjectFactory = gameObjectFactory;
        }
        
        internal async UniTask CreateVFX(string[] addressableLabels, Transform anchor)
        {
            _labels = new List<string>(addressableLabels);
            _anchor = anchor;
            // Intersection keeps only locations carrying every label: with labels A and B, an
            // asset tagged A and B matches, one tagged only A does not.
            _availableVFX = await _themeService.GetResourceLocations<GameObject>(_labels, Addressables.MergeMode.Intersection);

            // This early return leaves any instances from an earlier call in place, since the list
            // field is not reset.
            if (_availableVFX == null || _availableVFX.Count <= 0)
            {
                Debug.LogWarning("ThemedVFXProcessor: VFX resources not found for the following labels.");
                foreach (var label in addressableLabels)
                {
                    Debug.LogWarning("ThemedVFXProcessor: " + label);
                }

                return;
            }
            
            _instancedGameObjects = await CreateVFXInstances(_availableVFX);
        }

        internal void Activate()
        {
            // Null if CreateVFX never ran or matched nothing; empty if every load failed.
            if (_instancedGameObjects == null || _instancedGameObjects.Count <= 0)
            {
                Debug.LogWarning("Feedback: VFX Unavailable, no instanced VFX gameObjects available");
                return;
            }
            
            // Ordering by a new GUID per element shuffles the list, so First picks a random
            // instance.
            var selectedVfxGo  = _instancedGameObjects.OrderBy(x => Guid.NewGuid()).First();

            // Switching off first makes SetActive(true) re-run enable logic even when the object
            // was already active.
            selectedVfxGo.SetActive(false);
            selectedVfxGo.SetActive(true);
        }
        
        private async UniTask<List<GameObject>> CreateVFXInstances(IList<IResourceLocation> locations)
        {
            if (locations == null || locations.Count <= 0)
            {
                //its not potentially an issue to return early here, as a null check already happening when instances are used
                return null;
            }
            
            List<GameObject> instancedObjects = new List<GameObject>();

            for (int i = 0; i < locations.Count; i++)
            {
                var resource = await _themeService.LoadAssetAsync<GameObject>(locations[i]);

                // Failed loads are logged and skipped, so the result may be shorter than the
                // locations or empty.
                if (resource == null)
                {
                    Debug.LogWarning("Failed to load Resource: " + locations[i].PrimaryKey);
                    continue;
                }

                // Uses the anchor stored by CreateVFX, which must be set before this runs.
                var vfx = _gameObjectFactory.Create(resource, _anchor);
                //turn off the gameobject so it doesn't start playing until we want it to be
                vfx.SetActive(false);
                vfx.transform.localScale    = Vector3.one;
                vfx.transform.localRotation = Quaternion.identity;
                vfx.transform.localPosition = Vector3.zero;
                instancedObjects.Add(vfx);
            }

            return instancedObjects;
        }

        public void Dispose()
        {
            _gameObjectFactory = null;
            _themeService = null;
            _labels?.Clear();
            _labels = null;
            _instancedGameObjects?.Clear();
            _instancedGameObjects = null;
        }
    }
}
