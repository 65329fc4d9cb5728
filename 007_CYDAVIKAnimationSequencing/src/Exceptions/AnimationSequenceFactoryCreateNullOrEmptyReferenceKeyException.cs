/*
 * Thrown by CreateAnimationInstance when its key is null or an empty string, before any lookup or
 * manager registration happens.
 */
using System;

namespace CYDAVIK.AnimationSequencing.Exceptions
{
    public class AnimationSequenceFactoryCreateNullOrEmptyReferenceKeyException : Exception
    {
        private const string ExceptionMessage = "Can't create an Animation Sequence onto the AnimationSequenceFactory with a null or empty AnimationReferenceKey";
        public AnimationSequenceFactoryCreateNullOrEmptyReferenceKeyException() : base(ExceptionMessage) { }
    }
}
