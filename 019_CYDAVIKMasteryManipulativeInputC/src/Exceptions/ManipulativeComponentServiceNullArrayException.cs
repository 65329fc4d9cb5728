/*
 * Thrown by the array overload of ManipulativeRegistrationService when it is given a null array,
 * before any GameObject is looked at; the message is fixed.
 */
using System;

namespace CYDAVIK.Mastery.ManipulativeInputColliderEventSystem.Exceptions
{
    public class ManipulativeComponentServiceNullArrayException : Exception
    {
        private const string _message = "The TappableComponentService couldn't add any TappableObject Components, because the array of GameObjects was null";

        public ManipulativeComponentServiceNullArrayException() : base(_message)
        {
        }
    }
}
