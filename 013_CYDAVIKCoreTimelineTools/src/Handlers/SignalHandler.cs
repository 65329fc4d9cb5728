using CYDAVIK.Core.TimelineTools.Markers;
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace CYDAVIK.Core.TimelineTools.Handlers
{
    /// <summary>
    /// Base class for handling signal emitters
    /// </summary>
    /// <typeparam name="TDelegate"></typeparam>
    [RequireComponent(typeof(PlayableDirector))]
    [RequireComponent(typeof(SignalReceiver))]
    public abstract partial class SignalHandler<TDelegate> : MonoBehaviour, ISignalHandler, INotificationReceiver where TDelegate : System.Delegate
    {
        /// <summary>
        /// Assigned by the consumer. The delegate signature is fixed by each subclass.
        /// </summary>
        public TDelegate SignalListener;

        /// <summary>
        /// Serialized but hidden, so these references persist without appearing in the inspector.
        /// </summary>
        [SerializeField, HideInInspector]
        private PlayableDirector _playableDirector;
        [SerializeField, HideInInspector]
        private TimelineAsset _timelineAsset;
        [SerializeField, HideInInspector]
        private SignalTrack _signalTrack;

        /// <summary>
        /// Only emitters whose signal asset has this exact name are handled.
        /// </summary>
        public abstract string SignalAssetName { get; }

        protected PlayableDirector PlayableDirector
        {
            get
            {
                // Fetched lazily and cached. RequireComponent keeps a director on the same object.
                if (_playableDirector == null)
                    _playableDirector = transform.GetComponent<PlayableDirector>();
                return _playableDirector;
            }
        }
        
        protected TimelineAsset TimelineAsset
        {
            get => _timelineAsset;
        }

        protected SignalTrack SignalTrack
        {
            get => _signalTrack;
        }

        /// <summary>
        /// Handles the notification received from playable
        /// </summary>
        /// <param name="origin"></param>
        /// <param name="notification"></param>
        /// <param name="context"></param>
        public void OnNotify(Playable origin, INotification notification, object context)
        {
            //Look for marker in a track that is also a signal emitter
            var signalEmitter = notification as SignalEmitter;
            
            //This is called a lot but only continues if the signal is found
            var signalFound = TimelineHelpers.CheckSignalAssetName(signalEmitter, SignalAssetName);
            // Every marker notification arrives here, and anything that is not a matching signal
            // emitter is ignored.
            if (signalFound)
            {
                InvokeCallback(signalEmitter);
            }
        }

        /// <summary>
        /// Called for each matching signal; by default it invokes the listener with no arguments.
        /// </summary>
        protected virtual void InvokeCallback(SignalEmitter signalEmitter)
        {
            SignalListener?.DynamicInvoke();
        }
    }
}
