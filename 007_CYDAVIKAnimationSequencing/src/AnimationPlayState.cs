using CYDAVIK.AnimationSequencing.Interfaces;
using UnityEngine;

namespace CYDAVIK.AnimationSequencing
{
    /// <summary>
    /// Various states the animation can be in.
    /// </summary>
    public enum AnimationPlayState
    {
        /// <summary>
        /// The default state that the animation is in after it has been created.
        /// </summary>
        None             = 0,
        /// <summary>
        /// If this animation has been paused. Only true if <see cref="AnimationPlayState"/> is set to Paused.
        /// </summary>
        Paused           = 2,
        /// <summary>
        /// If this animation has been stopped. Only true if <see cref="AnimationPlayState"/> is set to Stopped.
        /// </summary>
        Stopped          = 4,
        /// <summary>
        /// If this animation has been globally paused by an external source.
        /// </summary>
        GloballyPaused   = 8
    }

}
