/*
 * Thrown by either Store method when the key already exists in the prefab or code-based records,
 * because both dictionaries share one key space.
 */
using System;

namespace CYDAVIK.AnimationSequencing.Exceptions
{
    public class AnimationSequenceFactoryReferenceKeyDoubleBindingException : Exception
    {
        private const string ExceptionMessage = "Can't store a new IAnimationSequence with AnimationReferenceKey <color=lime>{0}</color>. There is already an animation stored with that key.";
        public AnimationSequenceFactoryReferenceKeyDoubleBindingException(string keyName) : base(String.Format(ExceptionMessage, keyName)) { }
    }
}
