/*
 * Message-only exception, likewise marked Serializable, with no extra fields or constructors.
 */
using System;

namespace CYDAVIK.GameSdk.V1.Factories.Exceptions
{
    [Serializable]
    public class GameCreationException : Exception
    {
        public GameCreationException(string message)
            : base(message)
        {
        }
    }
}
