/*
 * Thrown by StoreAnimationSequence when the given sequence, or its GameObject, is null; the key is
 * included to identify the failing call.
 */
using System;

namespace CYDAVIK.AnimationSequencing.Exceptions
{
    public class AnimationSequenceFactoryNullPrefabException : Exception
    {
        private const string ExceptionMessage = "Can't store a null animationSequencePrefab onto the AnimationSequenceFactory (For Key <color=lime>{0}</color>)";
        public AnimationSequenceFactoryNullPrefabException(string keyName) : base(String.Format(ExceptionMessage, keyName)) { }
    }
}
