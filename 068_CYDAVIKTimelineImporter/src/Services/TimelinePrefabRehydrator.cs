/*
 * Instantiates addressable prefabs and then rebuilds what they need at run time. Components
 * recorded as JSON are added and filled in, signal emitters are recreated on every signal track,
 * and timeline outputs are bound to the root's SignalReceiver or Animator. Rehydration data is
 * read from one combined TextAsset, or from two separate TextAssets when the combined one cannot
 * be loaded. Every asset loaded here goes into one shared list, and ReleaseAddressablesLoaded
 * releases them all. Zenject must inject the loaders and factory before any other call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.AddressableLoadingFramework.Factories;
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.ApplicationContentLoading;
using CYDAVIK.TimelineImporter.Data;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Object = UnityEngine.Object;

namespace CYDAVIK.TimelineImporter.Services
{
    public class TimelinePrefabRehydrator
    {
        //tracking loaded asset for release
        private List<Object> _addressablesLoaded = new List<Object>();


        /// <summary>
        /// These are null until Zenject calls InjectDependencies; every load and instantiation goes
        /// through them.
        /// </summary>
        private CatalogLoader         _catalogLoader;
        private AddressableLoader     _addressableLoader;
        private GameObjectFactory     _gameObjectFactory;
        [Zenject.Inject]
        private void InjectDependencies(CatalogLoader catalogLoader, AddressableLoader addressableLoader, GameObjectFactory gameObjectFactory)
        {
            _catalogLoader = catalogLoader;
            _addressableLoader = addressableLoader;
            _gameObjectFactory = gameObjectFactory;
        }

        public async UniTask LoadInCatalog(string catalogPath)
        {
            await _catalogLoader.LoadCatalog(catalogPath);
        }

        /// <summary>
        /// The instance is rehydrated, not the prefab asset, so the loaded prefab stays unchanged;
        /// the same labels are passed to every load made during rehydration.
        /// </summary>
        public async UniTask<GameObject> LoadAndInstantiateAddressablePrefab(string addressableKey, List<string> addressableLabels = null)
        {
            var prefab = await _addressableLoader.LoadAssetAsync<GameObject>(addressableKey, addressableLabels);
            _addressablesLoaded.Add(prefab);
            var go = _gameObjectFactory.Create(prefab);
            await RehydrateGameObject(go, addressableLabels);
            return go;
        }

        /// <summary>
        /// Releases each recorded asset once and empties the list, so a second call releases
        /// nothing. Instances created from those assets are not destroyed here. The method finishes
        /// synchronously.
        /// </summary>
        public UniTask ReleaseAddressablesLoaded()
        {
            foreach (var addr in _addressablesLoaded)
            {
                Addressables.Release(addr);
            }
            _addressablesLoaded.Clear();
            return UniTask.CompletedTask;
        }

        /// <summary>
        /// When neither data layout loads, the object is left as instantiated and only a warning is
        /// logged.
        /// </summary>
        public async UniTask RehydrateGameObject(GameObject gameObject, List<string> addressableLabels = null)
        {
            // data containing scriptable object adress to reconstruct timeline
            var rehydratedData = await TryLoadRehydrationData(addressableLabels);
            if(rehydratedData != null)
            {
                // apply rehydrated data to prefab
                await RehydrateGameObject(gameObject, rehydratedData.ComponentsData, rehydratedData.SignalTrackDatas, addressableLabels);
            }
            else
            {
                Debug.LogWarning("Skipping rehydration");
            }
        }

        /// <summary>
        /// The combined layout is tried first; the two-asset layout is tried only when the first
        /// attempt gives null.
        /// </summary>
        private async UniTask<RehydrationData> TryLoadRehydrationData(List<string> addressableLabels = null)
        {
            RehydrationData result = null;
            // try to load new structure
            result = await TryLoadNewRehydrationData(addressableLabels);
            // try to load old structure
            if (result == null)
            {
                result = await TryLoadOldRehydrationData(addressableLabels);
            }
            return result;
        }

        private async UniTask<RehydrationData> TryLoadNewRehydrationData(List<string> addressableLabels = null)
        {
            // Any exception, from a missing asset or from bad JSON, becomes null so the caller can
            // fall back; JSON that reads as null also leads to the fallback.
            try
            {
                return await LoadAndDeserialize<RehydrationData>("RehydratedData", addressableLabels);
            }
            catch
            {
                return null;
            }
        }

        private async UniTask<RehydrationData> TryLoadOldRehydrationData(List<string> addressableLabels = null)
        {
            // Both assets must load. If the second fails, the whole attempt gives null, although
            // the first TextAsset stays in the release list.
            try
            {
                var componentsData  = await LoadAndDeserialize<ComponentsData>("ComponentsData", addressableLabels);
                var signalTrackData = await LoadAndDeserialize<SignalTrackDatas>("TimelineData", addressableLabels);
                Debug.Log("<color=cyan>Rehydrating via <b>old</b> structure</color>");
                return new RehydrationData(componentsData, signalTrackData);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Takes the two payloads as raw JSON strings and hands the parsed objects to the overload
        /// below.
        /// </summary>
        public async UniTask RehydrateGameObject(GameObject gameObject, string componentsDataString, string signalTrackDatasString, List<string> addressableLabels = null)
        {
            // Convert the components data back into original values
            var componentsData  = JsonConvert.DeserializeObject<ComponentsData>(componentsDataString);
            var signalTrackData = JsonConvert.DeserializeObject<SignalTrackDatas>(signalTrackDatasString);
            await RehydrateGameObject(gameObject, componentsData, signalTrackData, addressableLabels);
        }

        /// <summary>
        /// Components are added before the PlayableDirector is looked up, so a director,
        /// SignalReceiver or Animator created by the loop is found by the lookups that follow.
        /// </summary>
        public async UniTask RehydrateGameObject(GameObject gameObject, ComponentsData componentsData, SignalTrackDatas signalTrackDatas, List<string> addressableLabels = null)
        {
            // Changes are applied to the prefab instance.
            foreach (var serializedComponent in componentsData.SerializedComponents)
            {
                Debug.Log($"<color=yellow>\"{serializedComponent}\"</color>");
                // Paths are relative to the root, as built by GetGameObjectPath; an entry whose
                // path is not found is skipped without a message.
                var objectTransform = gameObject.transform.Find(serializedComponent.Path);
                if (objectTransform != null)
                {
                    var type      = Type.GetType(serializedComponent.Type);
                    if (type == null)
                    {
                        Debug.LogWarning($"Skipping component, type not found: {serializedComponent.Type}");
                        continue;
                    }
                    // A new component is added each time, even if the object already has one of
                    // that type; FromJsonOverwrite then sets its fields from the recorded JSON.
                    var component = objectTransform.gameObject.AddComponent(type);
                    var data      = serializedComponent.Data.ToString();
                    Debug.Log($"{type} -> {data}");
                    JsonUtility.FromJsonOverwrite(data, component);
                }
            }

            // after all changes are rehydrated, rehydrate the Playable Director with its Track bindings
            var playableDirector = gameObject.GetComponent<PlayableDirector>();

            // The root must carry a PlayableDirector whose asset is a TimelineAsset; otherwise
            // these references are null when they are used below.
            var timelineAsset    = playableDirector.playableAsset as TimelineAsset;

            await RehydrateTimeline(timelineAsset, signalTrackDatas, addressableLabels);
            BindTimelineTracks(playableDirector);
        }

        /// <summary>
        /// Every output of the director's asset loses its old binding. SignalReceiver outputs are
        /// rebound to the director's own SignalReceiver, and Animator outputs to its Animator;
        /// outputs of any other type stay unbound.
        /// </summary>
        private void BindTimelineTracks(PlayableDirector director)
        {
            //define outout tracks from timeline asset
            var _ = (director.playableAsset as TimelineAsset).GetOutputTracks();
            //clean generic bindings
            foreach (var playableBinding in director.playableAsset.outputs)
            {
                director.ClearGenericBinding(playableBinding.sourceObject);
                if (playableBinding.outputTargetType == typeof(SignalReceiver))
                {
                    var signalReceiver = director.gameObject.GetComponent<SignalReceiver>();
                    director.SetGenericBinding(playableBinding.sourceObject, signalReceiver);
                }
                else if (playableBinding.outputTargetType == typeof(Animator))
                {
                    var animator = director.gameObject.GetComponent<Animator>();
                    director.SetGenericBinding(playableBinding.sourceObject, animator);
                }
            }

            // The graph is rebuilt after binding so the new bindings reach the playable outputs.
            director.RebuildGraph();
            director.RebindPlayableGraphOutputs();
        }

        /// <summary>
        /// Each signal track receives the full signal list, and each signal asset load is awaited
        /// in turn. With two signal tracks and three signals, six emitters are created and six
        /// loads are recorded for release, even when keys repeat.
        /// </summary>
        private async UniTask RehydrateTimeline(TimelineAsset timelineAsset, SignalTrackDatas signalTrackDatas, List<string> addressableLabels = null)
        {
            // signal track
            var outputTracks = timelineAsset.GetOutputTracks().ToArray();
            foreach (var track in outputTracks)
            {
                if (track is SignalTrack signalTrack)
                {
                    // The markers are copied to an array first so deleting them does not change
                    // the sequence being walked.
                    foreach (var existing in signalTrack.GetMarkers().OfType<SignalEmitter>().ToArray())
                    {
                        signalTrack.DeleteMarker(existing);
                    }
                    foreach (var signal in signalTrackDatas.Signals)
                    {
                        // Existing emitters are removed first, so running this twice on the same
                        // asset does not duplicate them.
                        var signalEmitter = signalTrack.CreateMarker<SignalEmitter>(signal.Time);
                        var teaching = await _addressableLoader.LoadAssetAsync<SignalAsset>(signal.AddressableKey, addressableLabels);
                        _addressablesLoaded.Add(teaching);
                        signalEmitter.asset = teaching;
                    }
                }
            }
        }

        private async UniTask<T> LoadAndDeserialize<T>(string addressableKey, List<string> addressableLabels)
        {
            var textAsset = await _addressableLoader.LoadAssetAsync<TextAsset>(addressableKey, addressableLabels);
            // The TextAsset is recorded before parsing, so it is still released if deserialization
            // throws.
            _addressablesLoaded.Add(textAsset);
            return JsonConvert.DeserializeObject<T>(textAsset.text);
        }
    }
}
