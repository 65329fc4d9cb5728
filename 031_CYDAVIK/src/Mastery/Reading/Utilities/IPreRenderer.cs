using System;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Utilities
{
    /// <summary>
    ///     PreRenderer allows you to off screen animate prefabs without them being in the play space to
    ///     prevent less jitter with panel animations
    /// </summary>
    public interface IPreRenderer
    {
        /// <summary>
        ///     Off screen animate any <see cref="gameObjectToPreRender" /> (it will be pulled back in as inactive) so that you can load it
        ///     and then pause the animator instantly and move it into place to prevent jitter
        /// </summary>
        /// <param name="gameObjectToPreRender"><see cref="GameObject" /> to pre-render (apply animator to off-screen)</param>
        /// <returns><see cref="IPromise" /></returns>
        IPromise PreRender(GameObject gameObjectToPreRender);

        /// <summary>
        ///     Off screen animate any <see cref="gameObjectToPreRender" /> (it will be pulled back in as inactive) so that you can load it
        ///     and then pause the animator instantly and move it into place to prevent jitter
        /// </summary>
        /// <param name="gameObjectToPreRender"><see cref="MonoBehaviour" /> to pre-render (apply animator to off-screen)</param>
        /// <returns><see cref="IPromise" /></returns>
        IPromise PreRender(MonoBehaviour gameObjectToPreRender);

        /// <summary>
        ///     Release the pre-renderer
        /// </summary>
        void Dispose();
    }

    /// <summary>
    ///     Progress state of each <see cref="GameObject" /> added to <see cref="IPreRenderer"/>
    /// </summary>
    public enum PreRenderState
    {
        /// <summary>
        /// The states run in order, from ToPreRender through PreRendering to PreRendered, for each
        /// object given to PreRender.
        /// </summary>
        ToPreRender,
        PreRendering,
        /// <summary>
        /// A PreRendered object is back in place but inactive, so the caller must activate it
        /// before it shows.
        /// </summary>
        PreRendered
    }
}
