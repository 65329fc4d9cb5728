/*
 * Thrown by ManipulativeRegistrationService when a single GameObject, or an element of an array,
 * is null; the message is fixed.
 */
using System;

namespace CYDAVIK.Mastery.ManipulativeInputColliderEventSystem.Exceptions
{
    public class ManipulativeComponentServiceNullGameObjectException : Exception
    {
        private const string _message = "The TappableComponentService couldn't add a TappableObject Component, because the GameObject(s) was null";

        public ManipulativeComponentServiceNullGameObjectException() : base(_message)
        {
        }
    }
}
