/*
 * Thrown by StoreCodeBasedAnimationSequence when the generic argument is the IAnimationSequence
 * interface itself, which the where-constraint still permits but which cannot be instantiated.
 */
using System;

namespace CYDAVIK.AnimationSequencing.Exceptions
{
    public class AnimationSequenceFactoryNoIAnimationSequenceImplementationException : Exception
    {
        private const string ExceptionMessage = "Can't run StoreCodeBasedAnimationSequence with <color=lime>TAnimationSequenceType</color> set as <color=lime>IAnimationSequence</color>. The generic type must implement <color=lime>IAnimationSequence</color>";
        public AnimationSequenceFactoryNoIAnimationSequenceImplementationException() : base(ExceptionMessage) { }
    }
}
