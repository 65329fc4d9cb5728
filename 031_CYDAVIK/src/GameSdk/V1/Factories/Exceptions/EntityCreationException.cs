/*
 * Exception carrying only a message; marked Serializable so runtime serializers can carry it.
 */
using System;

namespace CYDAVIK.GameSdk.V1.Factories.Exceptions
{
    [Serializable]
    public class EntityCreationException : Exception
    {
        public EntityCreationException(string message)
            : base(message)
        {
        }
    }
}
