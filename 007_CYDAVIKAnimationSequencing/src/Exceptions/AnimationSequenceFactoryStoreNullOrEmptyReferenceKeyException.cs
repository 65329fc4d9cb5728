/*
 * Thrown by StoreAnimationSequence or StoreCodeBasedAnimationSequence when the reference key is
 * null, before any other argument is checked.
 */
using System;

namespace CYDAVIK.AnimationSequencing.Exceptions
{
    public class AnimationSequenceFactoryStoreNullOrEmptyReferenceKeyException : Exception
    {
        private const string ExceptionMessage = "Can't store an Animation Sequence onto the AnimationSequenceFactory with a null or empty AnimationReferenceKey";
        public AnimationSequenceFactoryStoreNullOrEmptyReferenceKeyException() : base(ExceptionMessage) { }
    }
}
