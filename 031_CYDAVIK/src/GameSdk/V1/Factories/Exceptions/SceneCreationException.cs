/*
 * An exception type for scene creation failures, with the three usual exception constructors.
 */
using System;

namespace CYDAVIK.GameSdk.V1.Factories.Exceptions
{
    /// <summary>
    /// Lets the runtime's serializers handle instances of this exception.
    /// </summary>
    [Serializable]
    public class SceneCreationException : Exception
    {
        public SceneCreationException()
        {
        }

        public SceneCreationException(string message)
            : base(message)
        {
        }

        public SceneCreationException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
