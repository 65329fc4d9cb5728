using System;
using CYDAVIK.ApiServices.V1.Interfaces;

#nullable enable

namespace CYDAVIK.Mastery.Reading.UpdateLoop
{
    /// <summary>
    ///     Interface for a service that calls provided delegates on Update, FixedUpdate and LateUpdate
    /// </summary>
    public interface IUpdateService
    {
        /// <summary>
        ///     Event is raised during <see cref="UnityEngine.MonoBehaviour.Update()" />
        /// </summary>
        event UpdateCallback OnUpdate;

        /// <summary>
        ///     Event is raised during <see cref="UnityEngine.MonoBehaviour.FixedUpdate()" />
        /// </summary>
        event UpdateCallback OnFixedUpdate;

        /// <summary>
        ///     Event is raised during <see cref="UnityEngine.MonoBehaviour.LateUpdate()" />
        /// </summary>
        event UpdateCallback OnLateUpdate;


        /// <summary>
        ///     Add a <see cref="UpdateCallback" /> to the event provided by the update type
        /// </summary>
        /// <param name="type"><see cref="UpdateType" /></param>
        /// <param name="callback"><see cref="UpdateCallback" /></param>
        void AddUpdateCallback(UpdateType type, UpdateCallback callback);

        /// <summary>
        ///     Remove a <see cref="UpdateCallback" /> from the event provided by the update type
        /// </summary>
        /// <param name="type"><see cref="UpdateType" /></param>
        /// <param name="callback"><see cref="UpdateCallback" /></param>
        void RemoveUpdateCallback(UpdateType type, UpdateCallback callback);

        /// <summary>
        ///     Release the service and its callbacks
        /// </summary>
        void Dispose();
    }

    /// <summary>
    ///     Delegate callback for IUpdateService, use <seealso cref="IUpdateService.AddUpdateCallback" /> and
    ///     <seealso cref="IUpdateService.RemoveUpdateCallback" /> to manage callbacks
    /// </summary>
    public delegate void UpdateCallback(float deltaTime);

    /// <summary>
    ///     Update event type callback
    /// </summary>
    public enum UpdateType
    {
        /// <summary>
        /// Normal selects OnUpdate, Fixed selects OnFixedUpdate and Late selects OnLateUpdate when
        /// passed to AddUpdateCallback or RemoveUpdateCallback.
        /// </summary>
        Normal,
        /// <summary>
        /// Fixed callbacks run on the physics step, so they can fire zero or several times in a
        /// rendered frame, and deltaTime is the fixed step.
        /// </summary>
        Fixed,
        /// <summary>
        /// Late callbacks run after every Update of the frame, which suits work that has to see
        /// positions already moved this frame.
        /// </summary>
        Late,

        // Names the games use: the plain per-frame update and the physics step.
        RawUpdate = Normal,
        FixedUpdate = Fixed
    }
}
