using UnityEngine;
using System;
using System.Threading;
using Cysharp.Threading.Tasks;

namespace CYDAVIK.TemplatesBookPlayer
{
    /// <summary>
    /// Base class for all page features. Features are the building blocks of the
    /// page system. They are used to load and manage the content of a page.
    /// </summary>
    public abstract class PageFeature : MonoBehaviour
    {
        /// <summary>
        /// Called when the feature is started.
        /// </summary>
        public Action<PageFeature> OnStarted;
        
        /// <summary>
        /// Called when the feature is ended.
        /// </summary>
        public Action<PageFeature> OnEnded;
        
        /// <summary>
        /// Called when the feature is canceled.
        /// </summary>
        public Action<PageFeature> OnCanceled;
        
        /// <summary>
        /// The sorting layer of the prefab. Used to determine the order in which
        /// features are ran when sequential infoproduct features are supported.
        /// </summary>
        [SerializeField]
        private int _sortLayer;
        /// <summary>
        /// Lower and higher values set only the run order between features; the value is not
        /// checked for range here.
        /// </summary>
        public int SortLayer => _sortLayer;
        
        /// <summary>
        /// If true, when quicknav is open, this prefab will
        /// be shown if possible.
        /// </summary>
        [SerializeField]
        private bool _visibleInThumbnail;
        public bool VisibleInThumbnail => _visibleInThumbnail;
        
        protected CancellationTokenSource CancellationToken;

        /// <summary>
        /// Called when the PageFeature is loaded.
        /// </summary>
        /// <returns> A UniTask to be completed when the setup is complete. </returns>
        public abstract UniTask Initialize();
        
        /// <summary>
        /// Start the PageFeature.
        /// </summary>
        /// <returns> A UniTask representing the <see cref="PageFeature"/> being ran. </returns>
        public virtual UniTask StartTask()
        {
            // Each start makes a new token source and leaves the previous one uncancelled, so work
            // tied to an earlier run keeps its own token.
            CancellationToken = new CancellationTokenSource();
            
            // Notify the PageFeature has started
            OnStarted?.Invoke(this);
            
            return UniTask.CompletedTask;
        }

        /// <summary>
        /// Pause the PageFeature.
        /// </summary>
        public virtual void Pause() {}

        /// <summary>
        /// Resume the PageFeature if paused.
        /// </summary>
        public virtual void Resume() {}
        
        /// <summary>
        /// Cancel the PageFeature. Can be called from any state.
        /// </summary>
        /// <returns> A UniTask to be completed when the cancellation is complete. </returns>
        public virtual UniTask Cancel()
        {
            // Null when the feature was never started or was disposed; the null check keeps Cancel
            // safe to call from any state.
            CancellationToken?.Cancel();
            
            // Notify the PageFeature has been canceled
            OnCanceled?.Invoke(this);
            
            return UniTask.CompletedTask;
        }

        /// <summary>
        /// End the PageFeature.
        /// </summary>
        /// <returns> A UniTask to be completed after the PageFeature has ended. </returns>
        public virtual UniTask EndTask()
        {
            // Notify the PageFeature has ended
            OnEnded?.Invoke(this);
            
            return UniTask.CompletedTask;
        }

        /// <summary>
        /// Clean up the PageFeature. Can be overridden
        /// to add additional cleanup logic.
        /// </summary>
        public virtual void Dispose()
        {
            // Clearing the delegates drops references to subscribers so a disposed feature can no
            // longer raise events.
            OnStarted = null;
            OnEnded = null;
            OnCanceled = null;
            // The source is only dropped, not cancelled, so anything still holding its token is
            // not signalled.
            CancellationToken = null;
        }
    }
}
