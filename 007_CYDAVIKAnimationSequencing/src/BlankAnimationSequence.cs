using System;
using Cysharp.Threading.Tasks;
using CYDAVIK.AnimationSequencing.Interfaces;
using CYDAVIK.AnimationSequencing.Utilities;
using UnityEngine;

namespace CYDAVIK.AnimationSequencing
{
    /// <summary>
    /// A simple AnimationSequence that does nothing.
    /// </summary>
    public class BlankAnimationSequence : IAnimationSequence
    {
        /// <summary>
        /// Milliseconds waited after construction before Dispose fires the complete and destroyed
        /// callbacks.
        /// </summary>
        private const int _deleteDelayMiliseconds = 100;
        public string Name => nameof(BlankAnimationSequence);
        /// <summary>
        /// Reported as true so callers treat this sequence as already running the moment it is
        /// created.
        /// </summary>
        public bool PlayOnAwake => true;
        
        /// <summary>
        /// Destroyed callbacks are held until Dispose, unlike begin, link and load callbacks, which
        /// run at once.
        /// </summary>
        private AnimationListener _onDestroyedListener = new AnimationListener();
        private AnimationListener _onCompleteListener = new AnimationListener();

        public BlankAnimationSequence()
        {
            // Runs fire-and-forget from the constructor, so the countdown starts even if nobody
            // ever plays this sequence.
            DelayedDestroy();
        }

        /// <summary>
        /// Wait on a delay, and then unload itself.
        /// </summary>
        private async void DelayedDestroy()
        {
            // The delay is counted on the Update player loop, so no frames passing means no
            // dispose.
            await UniTask.Delay(_deleteDelayMiliseconds, false, PlayerLoopTiming.Update);
            // Dispose runs once the delay ends, whether or not anyone is still holding this
            // sequence.
            Dispose();
        }
        
        
        /// <summary>
        /// Adds the callback to be fired when the Sequence is invoked from the start.
        /// </summary>
        /// <param name="callback">Callback</param>
        /// <returns>IAnimationSequence for Chaining</returns>
        public IAnimationSequence AddAnimationBeginCallback(Action<IAnimationSequence> callback)
        {
            // There is nothing to wait for here, so the callback runs at once on the caller's
            // thread.
            callback?.Invoke(this);
            return this;
        }

        /// <summary>
        /// Adds the callback to be fired when the Sequence is Complete.
        /// </summary>
        /// <param name="callback">Callback</param>
        /// <returns>IAnimationSequence for Chaining</returns>
        public IAnimationSequence AddAnimationCompleteCallback(Action<IAnimationSequence> callback)
        {
            // Store the Callback for wating if this is not complete yet.
            _onCompleteListener.AddCallback(callback);
            return this;
        }

        /// <summary>
        /// Adds the callback to be fired when the Sequence is at the moment that invokes any IAnimationSequence method with a IAsyncWait parameter.
        /// </summary>
        /// <param name="callback">Callback</param>
        /// <returns>IAnimationSequence for Chaining</returns>
        public IAnimationSequence AddAnimationLinkCallback(Action<IAnimationSequence> callback)
        {
            // There is no link point to reach, so the callback runs at once.
            callback?.Invoke(this);
            return this;
        }

        /// <summary>
        /// Adds the callback to be fired when the Sequence is at the point in the animation where the next screen should be loaded.
        /// </summary>
        /// <param name="callback">Callback</param>
        /// <returns>IAnimationSequence for Chaining</returns>
        public IAnimationSequence AddLoadNextScreenCallback(Action<IAnimationSequence> callback)
        {
            // The next screen can load at once because there is no animation to wait for.
            callback?.Invoke(this);
            return this;
        }

        /// <summary>
        /// Adds the callback to be fired when the Sequence is destroyed. Note that only Stop(...), End(), or DestoyAnimationInstance() can trigger this.
        /// </summary>
        /// <param name="callback">Callback</param>
        /// <returns>IAnimationSequence for Chaining</returns>
        public IAnimationSequence AddOnDestroyedCallback(Action<IAnimationSequence> callback)
        {
            // Store the Callback for wating if this is not stopped yet.
            _onDestroyedListener.AddCallback(callback);
            return this;
        }


        /// <summary>
        ///     Plays the current IAnimationSequence. If paused this will unpause this animation sequence. If stopped this will start the animation again.
        /// </summary>
        public void Play() { }
        
        /// <summary>
        ///     Pauses the current IAnimationSequence.
        /// </summary>
        public void Pause() { }

        /// <summary>
        ///     Unpauses the current IAnimationSequence. If not paused this has no affect.
        /// </summary>
        public void Unpause() { }

        /// <summary>
        /// The empty body means a global pause from the manager has no effect on this sequence.
        /// </summary>
        void IAnimationSequence.GlobalPause() { }

        void IAnimationSequence.GlobalUnpause() { }

        /// <summary>
        /// Null here means StoreAnimationSequence always rejects this type as a prefab.
        /// </summary>
        GameObject IAnimationSequence.GameObject => null;

        /// <summary>
        ///     Stops the current IAnimationSequence, and automatically destroys it afterwards.
        /// </summary>
        /// <param name="forceCallbacks">If stopping does it call the final AddOnDestroyedCallbacks OnComplete callbacks.</param>
        public void Stop(bool forceCallbacks = true) { }

        /// <summary>
        /// The IDisposable.Dispose implimentation.
        /// </summary>
        public void Dispose()
        {
            // Force OnComplete and OnDestroyed callbacks to invoke
            _onCompleteListener.Invoke(this);
            // Complete runs before destroyed, so listeners see completion first and then removal.
            _onDestroyedListener.Invoke(this);
            
            // Clear any other remaining listeners
            _onDestroyedListener.ClearCallbacks();
            // Clearing also drops the stored sequence reference, so a late callback added after
            // this is not replayed.
            _onCompleteListener.ClearCallbacks();
        }
    }
}
