using System;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;
using UnityEngine.Playables;

namespace CYDAVIK.Mastery.Timeline
{
    /// <summary>
    ///     <see cref="TimelineObject" />
    ///     <para />
    ///     Object on play space used to setup and play timeline associated with <see cref="PlayableDirector" />
    ///     Provide setup data withe <see cref="TimelineLookupReference" /> and a <see cref="ITimelineSetupDecoder" />
    /// </summary>
    public interface ITimelineObjectPlayer
    {
        /// <summary>
        /// The director is exposed for direct control. Driving it outside Play, Pause and Resume
        /// can leave IsPlaying out of step.
        /// </summary>
        PlayableDirector PlayableDirector { get; }

        /// <summary>
        /// Becomes true once Play starts, and is expected to turn false on pause, stop or
        /// completion.
        /// </summary>
        bool IsPlaying { get; }

        /// <summary>
        ///     Starts playing the timeline
        /// </summary>
        /// <returns><see cref="IPromise" /> returning once completed</returns>
        IPromise Play();

        /// <summary>
        ///     Pauses the timeline
        /// </summary>
        void Pause();

        /// <summary>
        ///     Resumes the timeline
        /// </summary>
        void Resume();

        /// <summary>
        ///     Skip To end of the timeline (will trigger OnComplete callback)
        /// </summary>
        void SkipToEnd();

        /// <summary>
        ///     Destroy gameObject associated with this timeline object. All references to timeline object should be removed after
        ///     this step
        /// </summary>
        void Dispose();

        /// <summary>
        ///     Stop timeline and destroy timeline object
        /// </summary>
        /// <param name="disposeNow">Flag to determine whether or not to destroy it now or out in the animation</param>
        void Stop(bool disposeNow = true);

        /// <summary>
        /// When true, the object disposes of itself after completing or after SkipToEnd, so callers
        /// must drop their reference at that point.
        /// </summary>
        bool DisposeOnComplete { get; set; }
    }
}
