/*
 * Exception that AsyncSceneLoader fails its promise with when Unity returns no load operation.
 */
using System;

namespace CYDAVIK.Mastery.Reading.SceneServices
{
    public class SceneLoadFailedException : Exception
    {
        public SceneLoadFailedException() { }

        public SceneLoadFailedException(string message) : base(message) { }
    }
}
