/*
 * Plays a wrong-answer timeline inside a popup overlay and returns once the timeline signals
 * completion. It loads the overlay prefab, instantiates the 'TimelineObject' prefab selected by
 * the round label and a retry-count label, creates the overlay on the Popup camera layer, passes
 * it the timeline transform and plays the director. After the signal and a two-second hold it
 * destroys the timeline, releases loaded addressables, then hides and destroys the overlay.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.AddressableLoadingFramework.Factories;
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.Core.TimelineTools.Handlers;
using CYDAVIK.TemplatesRuntimeData.API.Services;
using CYDAVIK.TimelineImporter.Constants;
using CYDAVIK.TimelineImporter.Services;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Playables;
using Zenject;

namespace CYDAVIK.TemplatesFeedback.LearningOverlay
{
    public class WAFTimelineOverlayService
    {
        /// <summary>
        /// Zenject calls this method on injection; an instance built with new keeps every
        /// dependency null.
        /// </summary>
        [Inject]
        private void InjectDependencies(AddressableLoader addressableLoader, ITemplateCameraUtilitiesProvider templateCameraUtilitiesProvider,
            GameObjectFactory gameObjectFactory, IRuntimeDataService runtimeDataService, TimelinePrefabRehydrator timelinePrefabRehydrator)
        {
            _addressableLoader = addressableLoader;
            _templateCameraUtilitiesProvider = templateCameraUtilitiesProvider;
            _gameObjectFactory = gameObjectFactory;
            _runtimeDataService = runtimeDataService;
            _timelinePrefabRehydrator = timelinePrefabRehydrator;
        }

        private AddressableLoader                          _addressableLoader;
        private ITemplateCameraUtilitiesProvider           _templateCameraUtilitiesProvider;
        private GameObjectFactory                          _gameObjectFactory;
        private IRuntimeDataService                        _runtimeDataService;
        private TimelinePrefabRehydrator                   _timelinePrefabRehydrator;
        private const string learningBubbleOverlayAddressableKey = "LearningBubbleOverlay";

        public async UniTask DisplayTimeline(string timelineAddressableKey)
        {
            var imageOverlay   = await _addressableLoader.LoadAssetAsync<GameObject>(learningBubbleOverlayAddressableKey);
            if (imageOverlay == null)
            {
                Debug.LogError("Error loading addressable LearningBubbleOverlay");
                return;
            }
            
            var overlayAnchor  = _templateCameraUtilitiesProvider.GetRootParentTransformForCameraLayer("Popup");

            // Labels are the current round's addressable label plus the wrong-answer label for the
            // current retry count.
            var vfxParameters = new List<string> {_runtimeDataService.RuntimeData.AddressableRoundLabel, TimelineAddressableLabels.WrongAnswerFeedback(_runtimeDataService.RuntimeData.RetryCount) };
            var vfx = await _timelinePrefabRehydrator.LoadAndInstantiateAddressablePrefab("TimelineObject", vfxParameters);

            // Nothing has been instantiated yet, so returning here leaves no overlay behind.
            if (vfx == null)
            {
                Debug.LogError("Error loading addressable " + timelineAddressableKey);
                return;
            }

            var overlayGo      = _gameObjectFactory.Create(imageOverlay, overlayAnchor);
            _templateCameraUtilitiesProvider.ConvertGameObjectToCameraLayer("Popup", overlayGo);

            var overlay     = overlayGo.GetComponent<LearningBubbleOverlay>();
            await overlay.ShowOverlay();

            // Bridges the handler's event to an awaitable; TrySetResult ignores any signal after
            // the first.
            UniTaskCompletionSource completionSource = new UniTaskCompletionSource();
            overlay.ParentTemplate(vfx.transform);
            // The prefab must carry this handler, and subscribing before Play keeps a signal
            // raised at start from being missed.
            var onCompleteSignalHandler = vfx.GetComponent<OnCompleteSignalHandler>();
            onCompleteSignalHandler.SignalListener += () =>
            {
                completionSource.TrySetResult();
            };
            // Without a PlayableDirector nothing starts here, yet the method still waits for the
            // signal.
            if (vfx.transform.TryGetComponent(out PlayableDirector playableDirector))
            {
                playableDirector.Play();
            }

            // No timeout: if the signal never arrives, this call never returns and the overlay
            // stays shown.
            await completionSource.Task;
            await UniTask.Delay(TimeSpan.FromSeconds(2));
            
            UnityEngine.Object.Destroy(vfx);
            _timelinePrefabRehydrator.ReleaseAddressablesLoaded();
            
            await overlay.HideOverlay();
            UnityEngine.Object.Destroy(overlay.gameObject);
            
        }
    
    }
}
