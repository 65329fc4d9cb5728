/*
 * Keeps a list of look-at controllers and drives them from the update service's late-update event.
 * Add and remove events on the observable list refresh a cached count and re-subscribe the
 * per-frame loop only while viewers exist and the service is not paused. Pausing unsubscribes the
 * loop, and resuming subscribes it again. Each frame, every enabled viewer receives the frame's
 * delta time.
 */
namespace CYDAVIK.Mastery.Reading.Shared.V1.LookAt
{
    using UnityEngine;
    using KrakenIoc.Core.V1;
    using Kabash.V1.Core;
    using Kabash.V1.Events;
    using UpdateLoop;

    public class LookAtService : ILookAtService
    {
        [Inject]
        private IUpdateService _updateService;

        private readonly ObservableList<ILookAtTargetController> _viewers = new ObservableList<ILookAtTargetController>();
        /// <summary>
        /// Cached copy of the list count, refreshed only in OnViewersListUpdated, and used as the
        /// loop bound in both loops below.
        /// </summary>
        private int _viewerCount;
        private bool _isPaused;

        public bool IsPaused
        {
            get { return _isPaused; }
            set { SetPaused(value); }
        }

        public LookAtService()
        {
            // Removing each handler before adding it keeps at most one subscription per event.
            _viewers.ElementAdded -= OnViewersListUpdated;
            _viewers.ElementAdded += OnViewersListUpdated;

            _viewers.ElementRemoved -= OnViewersListUpdated;
            _viewers.ElementRemoved += OnViewersListUpdated;
        }

        private void UpdateViewers(float deltaTime)
        {
            for (int i = 0; i < _viewerCount; i++)
            {
                UpdateViewer(_viewers[i], deltaTime);
            }
        }

        /// <summary>
        /// Disabled viewers stay in the list but are skipped, so their timers do not advance.
        /// </summary>
        private static void UpdateViewer(ILookAtTargetController viewer, float deltaTime)
        {
            if (!viewer.IsEnabled)
                return;

            viewer.Update(deltaTime);
        }

        public void SetTargetForAll(Transform newTarget)
        {
            for (int i = 0; i < _viewerCount; i++)
            {
                _viewers[i].TargetTransform = newTarget;
            }
        }
        
        public void AddViewer(ILookAtTargetController newViewer)
        {
            // A viewer without a target is rejected, because the view's UpdateFace reads the
            // target's position every frame.
            if (newViewer == null)
                return;

            if (newViewer.TargetTransform == null)
                return;

            // Duplicates are not checked here, so the same controller can appear in the list more
            // than once.
            _viewers.Add(newViewer);
        }

        public void RemoveViewer(ILookAtTargetController oldViewer)
        {
            if (_viewers.Contains(oldViewer))
                _viewers.Remove(oldViewer);
        }

        public void RemoveAllViewers()
        {
            _viewers.Clear();
        }

        private void OnViewersListUpdated(object sender, ObservedListElementAddedEventArgs<ILookAtTargetController> e)
        {
            OnViewersListUpdated();
        }

        private void OnViewersListUpdated(object sender, ObservedListElementRemovedEventArgs<ILookAtTargetController> e)
        {
            OnViewersListUpdated();
        }

        private void OnViewersListUpdated()
        {
            _viewerCount = _viewers.Count;
            // Any add or remove re-subscribes when viewers remain, unless the service is
            // paused.
            _updateService.OnLateUpdate -= UpdateViewers;

            if (_viewerCount > 0 && !_isPaused)
                _updateService.OnLateUpdate += UpdateViewers;
        }

        /// <summary>
        /// Unsubscribing first means that resuming never leaves two subscriptions; resuming
        /// subscribes even with no viewers, and then the loop just runs zero times.
        /// </summary>
        private void SetPaused(bool toPause)
        {
            // pause
            _updateService.OnLateUpdate -= UpdateViewers;

            // resume
            if (!toPause)
            _updateService.OnLateUpdate += UpdateViewers;

           // The flag is read by OnViewersListUpdated, so later adds and removes while paused do
           // not resubscribe the loop.
           _isPaused = toPause;
        }
    }
}
