/*
 * Exception for a loading screen prefab that cannot be found; it always carries the same fixed
 * message.
 */
using System;

namespace CYDAVIK.ApplicationStateLoader.Exceptions
{
    public class LoadingScreenNotFoundException : Exception
    {
        private const string _message = "Loading screen prefab could not be found.";

        public LoadingScreenNotFoundException() : base(_message)
        {
        }
    }
}
