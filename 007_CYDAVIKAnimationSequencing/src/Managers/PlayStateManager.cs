namespace CYDAVIK.AnimationSequencing.Managers
{
    /// <summary>
    /// Handles Toggling and Checking the play state on an IAnimationSequence. Both the Animator and TimelineAnimation use this.
    /// </summary>
    internal class PlayStateManager
    {
        /// <summary>
        /// This is a bit-flag set, starting at None (0), so several states such as Paused and
        /// GloballyPaused can be on together.
        /// </summary>
        private AnimationPlayState _animationPlayState;
        
        
        /// <summary>
        /// Checks the if the current <see cref="AnimationPlayState"/> flags contain a specified <see cref="AnimationPlayState"/>.
        /// </summary>
        /// <param name="stateCheck">The <see cref="AnimationPlayState"/> we want to check if our current set <see cref="AnimationPlayState"/> flags contain.</param>
        /// <returns></returns>
        public bool CheckState(AnimationPlayState stateCheck)
        {
            // Checking None always returns true because x & 0 == 0. Combined flags need every bit
            // set, for example Paused|Stopped (6) needs both.
            return (_animationPlayState & stateCheck) == stateCheck;
        }

        /// <summary>
        /// Toggles the State of an <see cref="AnimationPlayState"/> flag, switching it on or off. (Can add or remove it when set in the Animator Component).
        /// </summary>
        /// <param name="stateToggle">The <see cref="AnimationPlayState"/> we want to toggle.</param>
        public void ToggleState(AnimationPlayState stateToggle)
        {
            // XOR flips the bit, so toggling Paused twice leaves the state as it was.
            _animationPlayState ^= stateToggle;
        }
        
        /// <summary>
        /// Toggles the On State of an <see cref="AnimationPlayState"/> flag, switching it to 'on' (Can only add it to the Animator Component if this is done).
        /// </summary>
        /// <param name="stateToggle">The <see cref="AnimationPlayState"/> we want to toggle.</param>
        public void ToggleStateOn(AnimationPlayState stateToggle)
        {
            // OR only ever sets bits and never clears them.
            _animationPlayState |= stateToggle;
        }
        
        /// <summary>
        /// Toggles the Off State of an <see cref="AnimationPlayState"/> flag, switching it to 'off' (Cannot add it after it was added the Animator Component if this is done).
        /// </summary>
        /// <param name="stateToggle"></param>
        public void ToggleStateOff(AnimationPlayState stateToggle)
        {
            // The mask is done in byte, so only the flag values up to 8 fit. For example, state 10
            // with flag 2 off gives 8.
            _animationPlayState = (AnimationPlayState) ((byte) _animationPlayState & ~ (byte) stateToggle);
        }
    }
}
