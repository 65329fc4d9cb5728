/*
 * Drives the PlayableDirector on this GameObject and relays timeline signals from four required
 * handler components to callbacks that outside code registers. Playback state is kept as flags.
 * Play records Started. Local and global pauses are tracked separately, so the director resumes
 * only when neither is held and Started is set. Start subscribes to the handlers and applies the
 * play-on-awake setting. The completion signal fires the complete callbacks and then destroys the
 * object. OnDestroy fires the destroyed callbacks, clears all listeners and unsubscribes.
 */
using CYDAVIK.AnimationSequencing.Interfaces;
using CYDAVIK.AnimationSequencing.Managers;
using CYDAVIK.AnimationSequencing.Utilities;
using CYDAVIK.Core.TimelineTools.Handlers;
using UnityEngine;
using UnityEngine.Playables;

namespace CYDAVIK.AnimationSequencing.Components
{
    using AnimationPlayState = CYDAVIK.AnimationSequencing.Managers.AnimationPlayState;

    /// <summary>
    /// Unity adds these four handler components automatically, so the GetComponent calls in Start
    /// find them on the same GameObject.
    /// </summary>
    [RequireComponent(typeof(OnCompleteSignalHandler))]
    [RequireComponent(typeof(BeginAnimationSignalHandler))]
    [RequireComponent(typeof(LoadNextScreenSignalHandler))]
    [RequireComponent(typeof(AnimationLinkSignalHandler))]
    public class TimelineAnimationSequence : MonoBehaviour, IAnimationSequence
    {
        /// <summary>
        /// Set in the Inspector; Start compares it with the director's own playOnAwake and records
        /// Started from it.
        /// </summary>
        [SerializeField] private bool                   _playOnAwake = true;
        
        private PlayableDirector   _playableDirector;
        
        private BeginAnimationSignalHandler    _beginAnimationSignalHandler;
        private OnCompleteSignalHandler        _onCompleteSignalHandler;
        private LoadNextScreenSignalHandler    _loadNextScreenSignalHandler;
        private AnimationLinkSignalHandler     _animationLinkSignalHandler;

        /// <summary>
        /// Holds the AnimationPlayState flags that Play, the pause methods and Start toggle; every
        /// director call in this class is gated by checks on it.
        /// </summary>
        private PlayStateManager        _playStateManager = new PlayStateManager();

        /// <summary>
        /// One listener per event; each Add...Callback method appends to one of them, and
        /// ClearListenerCallbacks empties all five.
        /// </summary>
        private AnimationListener        _onAnimationBegin = new AnimationListener();
        private AnimationListener        _onAnimationComplete = new AnimationListener();
        private AnimationListener        _onAnimationLink = new AnimationListener();
        private AnimationListener        _onLoadNextScreen = new AnimationListener();
        private AnimationListener        _onDestroyed = new AnimationListener();

        /// <summary>
        /// Fetched on first access and then cached, so calls made before Start still reach the
        /// director.
        /// </summary>
        private PlayableDirector PlayableDirector
        {
            get
            {
                if (_playableDirector == null)
                {
                    _playableDirector = GetComponent<PlayableDirector>();
                }

                return _playableDirector;
            }
        }
        
        public string Name
        {
            get { return gameObject.name; }
        }
        
        public bool PlayOnAwake
        {
            get { return _playOnAwake; }
        }

        GameObject IAnimationSequence.GameObject => gameObject;


        /// <summary>
        /// Returns this so registrations can be chained, e.g.
        /// seq.AddAnimationBeginCallback(a).AddAnimationCompleteCallback(b).
        /// </summary>
        public IAnimationSequence AddAnimationBeginCallback(System.Action<IAnimationSequence> callback)
        {
            _onAnimationBegin.AddCallback(callback);
            return this;
        }
        
        public IAnimationSequence AddAnimationCompleteCallback(System.Action<IAnimationSequence> callback)
        {
            _onAnimationComplete.AddCallback(callback);
            return this;
        }

        public IAnimationSequence AddAnimationLinkCallback(System.Action<IAnimationSequence> callback)
        {
            _onAnimationLink.AddCallback(callback);
            return this;
        }
        
        public IAnimationSequence AddLoadNextScreenCallback(System.Action<IAnimationSequence> callback)
        {
            _onLoadNextScreen.AddCallback(callback);
            return this;
        }

        public IAnimationSequence AddOnDestroyedCallback(System.Action<IAnimationSequence> callback)
        {
            _onDestroyed.AddCallback(callback);
            return this;
        }


        /// <summary>
        /// Started is recorded before the pause check, so if a pause blocks playback now, clearing
        /// that pause later through Unpause or GlobalUnpause starts the director, because both test
        /// Started.
        /// </summary>
        public void Play()
        {
            if (_playStateManager.CheckState(AnimationPlayState.Started))
            {
                return;
            }
            
            _playStateManager.ToggleStateOn(AnimationPlayState.Started);
            
            if (_playStateManager.CheckState(AnimationPlayState.GlobalPause | AnimationPlayState.LocalPause))
            {
                return;
            }
            
            PlayableDirector.Play();
        }
        
        /// <summary>
        /// The local pause is independent of the global one, and both must be cleared before the
        /// director plays again.
        /// </summary>
        public void Pause()
        {
            if (_playStateManager.CheckState(AnimationPlayState.LocalPause))
            {
                return;
            }
            
            _playStateManager.ToggleStateOn(AnimationPlayState.LocalPause);
            
            PlayableDirector.Pause();
        }
        
        public void Unpause()
        {
            if (!_playStateManager.CheckState(AnimationPlayState.LocalPause))
            {
                return;
            }
            
            // After clearing, playback resumes only if no global pause remains and Play had
            // already been called; otherwise the director stays paused.
            _playStateManager.ToggleStateOff(AnimationPlayState.LocalPause);
            
            if (_playStateManager.CheckState(AnimationPlayState.GlobalPause))
            {
                return;
            }
            
            if (_playStateManager.CheckState(AnimationPlayState.Started))
            {
                PlayableDirector.Play();
            }
        }

        /// <summary>
        /// Explicit implementation of an internal interface member, so it can be reached only
        /// through IAnimationSequence from code in this assembly.
        /// </summary>
        void IAnimationSequence.GlobalPause()
        {
            if (_playStateManager.CheckState(AnimationPlayState.GlobalPause))
            {
                return;
            }
            
            _playStateManager.ToggleStateOn(AnimationPlayState.GlobalPause);
            
            PlayableDirector.Pause();
        }

        void IAnimationSequence.GlobalUnpause()
        {
            if (!_playStateManager.CheckState(AnimationPlayState.GlobalPause))
            {
                return;
            }
            
            // Mirrors Unpause: a local pause still held keeps the director paused.
            _playStateManager.ToggleStateOff(AnimationPlayState.GlobalPause);
            
            if (_playStateManager.CheckState(AnimationPlayState.LocalPause))
            {
                return;
            }
            
            if (_playStateManager.CheckState(AnimationPlayState.Started))
            {
                PlayableDirector.Play();
            }
        }

        /// <summary>
        /// With forceCallbacks, every event fires in the order begin, link, load-next-screen,
        /// complete, and the complete step destroys the object. Without it, the object is destroyed
        /// silently, though OnDestroy still fires the destroyed callbacks.
        /// </summary>
        public void Stop(bool forceCallbacks)
        {
            PlayableDirector.Stop();

            if (forceCallbacks)
            {
                InvokeAnimationBeginListener();
                InvokeAnimationLinkListener();
                InvokeLoadNextScreenListener();
                InvokeAnimationCompleteListener();
            }
            else
            {
                Destroy(gameObject);
            }
        }
        
        
        private void InvokeAnimationBeginListener()
        {
            _onAnimationBegin?.Invoke(this);
        }

        /// <summary>
        /// Unity defers Destroy until the end of the current frame, so the callbacks run against a
        /// live object; OnDestroy then fires the destroyed callbacks.
        /// </summary>
        private void InvokeAnimationCompleteListener()
        {
            _onAnimationComplete?.Invoke(this);
            
            Destroy(gameObject);
        }
        
        private void InvokeAnimationLinkListener()
        {
            _onAnimationLink?.Invoke(this);
        }
        
        private void InvokeLoadNextScreenListener()
        {
            _onLoadNextScreen?.Invoke(this);
        }

        /// <summary>
        /// Runs after the destroyed callbacks in OnDestroy, so no registered callback outlives the
        /// component.
        /// </summary>
        private void ClearListenerCallbacks()
        {
            _onAnimationBegin.ClearCallbacks();
            _onAnimationComplete.ClearCallbacks();
            _onAnimationLink.ClearCallbacks();
            _onLoadNextScreen.ClearCallbacks();
            _onDestroyed.ClearCallbacks();
        }


        private void Start()
        {
            // Subscription happens in Start, so an object destroyed before its first frame never
            // subscribes; OnDestroy checks for that case.
            _beginAnimationSignalHandler = GetComponent<BeginAnimationSignalHandler>();
            _onCompleteSignalHandler = GetComponent<OnCompleteSignalHandler>();
            _loadNextScreenSignalHandler = GetComponent<LoadNextScreenSignalHandler>();
            _animationLinkSignalHandler = GetComponent<AnimationLinkSignalHandler>();

            _beginAnimationSignalHandler.SignalListener += InvokeAnimationBeginListener;
            _onCompleteSignalHandler.SignalListener += InvokeAnimationCompleteListener;
            _loadNextScreenSignalHandler.SignalListener += InvokeLoadNextScreenListener;
            _animationLinkSignalHandler.SignalListener += InvokeAnimationLinkListener;
            
            
            // Acts only when the two settings disagree: this component's flag overrides the
            // director's own play-on-awake, playing or pausing it to match.
            if (PlayableDirector.playOnAwake != PlayOnAwake)
            {
                if (_playOnAwake)
                {
                    PlayableDirector.Play();
                }
                else
                {
                    PlayableDirector.Pause();
                }
            }
            
            // Marks Started without going through Play, so a later Play call returns early when
            // play-on-awake is on.
            if (_playOnAwake)
            {
                _playStateManager.ToggleStateOn(AnimationPlayState.Started);
            }
        }

        /// <summary>
        /// The destroyed callbacks fire first, while the listeners are still intact, and only then
        /// is everything cleared.
        /// </summary>
        private void OnDestroy()
        {
            _onDestroyed.Invoke(this);
            
            ClearListenerCallbacks();
            
            // A null handler means Start never ran, so there are no subscriptions to remove.
            if (_beginAnimationSignalHandler == null)
            {
                return;
            }
            
            _beginAnimationSignalHandler.SignalListener -= InvokeAnimationBeginListener;
            _onCompleteSignalHandler.SignalListener -= InvokeAnimationCompleteListener;
            _loadNextScreenSignalHandler.SignalListener -= InvokeLoadNextScreenListener;
            _animationLinkSignalHandler.SignalListener -= InvokeAnimationLinkListener;
            _animationLinkSignalHandler.SignalListener -= InvokeAnimationLinkListener;
        }
    }

}
