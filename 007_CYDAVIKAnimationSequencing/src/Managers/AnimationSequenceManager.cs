using System.Collections.Generic;
using CYDAVIK.AnimationSequencing.Interfaces;

namespace CYDAVIK.AnimationSequencing.Managers
{
    /// <summary>
    /// A Manager class that tracks and Controls all active IAnimationSequences. Primarily Injected in
    /// </summary>
    public class AnimationSequenceManager
    {
        #region Events
        /// <summary>
        /// Holds every registered sequence's GlobalPause, so one invoke pauses them all.
        /// </summary>
        private System.Action OnPaused;
        private System.Action OnUnpaused;
        #endregion
        
        #region Variables

        // Keep track of active IAnimationSequences
        private List<IAnimationSequence> _activeAnimations = new List<IAnimationSequence>();
        
        // If one IAnimationSequence becomes paused, pause them all and set this to true. If an IAnimation is set to unpaused, unpause them all.
        private bool _animationsPaused;
        #endregion

        #region Properties

        /// <summary>
        /// If any IAnimationSequences become paused, pause them all and set this to true. If an IAnimation is set to unpaused, unpause them all.
        /// </summary>
        public bool AnimationsPaused
        {
            get => _animationsPaused;
            set
            {
                // Setting the same value twice raises no event, so sequences never get a repeated
                // pause or unpause.
                if (_animationsPaused != value)
                {
                    _animationsPaused = value;

                    if (_animationsPaused)
                    {
                        OnPaused?.Invoke();
                    }
                    else
                    {
                        OnUnpaused?.Invoke();
                    }
                }
            }
        }


        #endregion

        /// <summary>
        /// Registers a new IAnimationSequence to this Manager.
        /// </summary>
        /// <param name="newAnimationSequence">IAnimationSequence</param>
        /// <param name="CreateAnimationInstance">Global animation pausing flag.</param>
        internal void AddActiveAnimationSequence(IAnimationSequence newAnimationSequence, bool CreateAnimationInstance)
        {
            // A null or already-registered sequence is skipped, so its handlers are never
            // subscribed twice.
            if (newAnimationSequence != null && !_activeAnimations.Contains(newAnimationSequence))
            {
                // This is so we can remove it later when its destroyed.
                newAnimationSequence.AddOnDestroyedCallback(RemoveActiveAnimationSequence);

                // If we set to ignore global pauses, then ignore this step.
                if (_animationsPaused && !CreateAnimationInstance)
                {
                    // A sequence added while the global pause is on starts paused, unless the
                    // caller opted out.
                    newAnimationSequence.GlobalPause();
                }

                // These are subscribed after the initial pause, so a later unpause reaches the new
                // sequence too.
                OnPaused += newAnimationSequence.GlobalPause;
                OnUnpaused += newAnimationSequence.GlobalUnpause;

                _activeAnimations.Add(newAnimationSequence);
            }
        }

        /// <summary>
        /// Removes an IAnimationSequence from this manager.
        /// </summary>
        /// <param name="animationSequence"></param>
        private void RemoveActiveAnimationSequence(IAnimationSequence animationSequence)
        {
            // Anything not registered is ignored, so a repeated destroyed callback is harmless.
            if (animationSequence != null && _activeAnimations.Contains(animationSequence))
            {
                OnPaused -= animationSequence.GlobalPause;
                OnUnpaused -= animationSequence.GlobalUnpause;

                // Unsubscribing from the events before removal keeps a destroyed sequence from
                // receiving later pauses.
                _activeAnimations.Remove(animationSequence);
            }
        }
    }
}
