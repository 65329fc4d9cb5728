using System;
using System.Linq;
using CYDAVIK.AnimationSequencing.Interfaces;

namespace CYDAVIK.AnimationSequencing.Utilities
{
    /// <summary>
    /// A class used to invoke Actions based on if they have state perservation on callbacks or not.
    /// </summary>
    internal class AnimationListener
    {
        /// <summary>
        /// Stores the last IAnimationSequence that was passed through when this Invoke was called.
        /// </summary>
        private IAnimationSequence _animationSequence;
        
        /// <summary>
        /// The listener callbacks registered in this class.
        /// </summary>
        private Action<IAnimationSequence> _listener;

        /// <summary>
        /// If the Invoke method was triggered on this class. This will be true after this call.
        /// </summary>
        public bool Invoked { get; private set; }
        

        /// <summary>
        /// Adds a callback that has no state perservation.
        /// </summary>
        /// <param name="callback">Callback without state perservation.</param>
        public void AddCallback(Action<IAnimationSequence> callback)
        {
            // Null callbacks are ignored, so they never reach the delegate chain.
            if (callback != null)
            {
                // Duplicates are removed before adding, so each callback is held at most once.
                CheckForExistingCallback(callback);
                _listener += callback;
            }
        }

        /// <summary>
        /// Removes the callback. Doesn't have state perservation.
        /// </summary>
        /// <param name="callback">Callback without state perservation.</param>
        public void RemoveCallback(Action<IAnimationSequence> callback)
        {
            if (callback != null)
            {
                // Removing a callback that is not registered leaves the chain unchanged.
                _listener -= callback;
            }
        }

        /// <summary>
        /// Removes all callbacks.
        /// </summary>
        public void ClearCallbacks()
        {
            // The last sequence is dropped, so callbacks added after clearing are not replayed.
            _listener = null;
            _animationSequence = null;
        }

        /// <summary>
        /// Invokes all callbacks. For those with state preservation, the invoke will only be called once.
        /// </summary>
        public void Invoke(IAnimationSequence animationSequence)
        {
            // Invoked is set first, so callbacks added while callbacks run are replayed at once.
            Invoked = true;
            _animationSequence = animationSequence;
            
            // Invoking can happen more than once, and each call runs every current callback again.
            _listener?.Invoke(animationSequence);
        }

        /// <summary>
        /// Using LINQ, remove any callbacks that already exist before adding the new callback.
        /// </summary>
        /// <param name="callback">Callback</param>
        private void CheckForExistingCallback(Action<IAnimationSequence> callback)
        {
            // After an invoke, a newly added callback that is not yet registered runs at once with
            // the last sequence. Already-registered ones are not run again.
            if (Invoked && _animationSequence != null)
            {
                var invokeList = callback.GetInvocationList();
                var currentInvokeList = _listener?.GetInvocationList() ?? new Delegate[0];
                var nonRepeatingInstances = invokeList.Except(currentInvokeList).ToArray();
                if (nonRepeatingInstances.Length > 0)
                {
                    for (var i=0; i < nonRepeatingInstances.Length; i++)
                    {
                        // DynamicInvoke uses reflection, so an exception thrown by the callback
                        // comes back wrapped in TargetInvocationException.
                        nonRepeatingInstances[i].DynamicInvoke(_animationSequence);
                    }
                }
            }
            
            // This removes any earlier copy, so the add that follows leaves exactly one.
            _listener -= callback;
        }
    }
}
