/*
 * Thrown by AnimationSequenceFactory.CreateAnimationInstance when a non-empty key matches neither
 * a stored prefab nor a stored code-based type; the message names that key.
 */
using System;

namespace CYDAVIK.AnimationSequencing.Exceptions
{
    public class AnimationFactoryMissingKeyException : Exception
    {
        private const string ExceptionMessage = "Couldn't find a cached animation of type <color=lime>{0}</color>. Did you run <color=lime>StoreAnimationSequence</color> or  <color=lime>StoreCodeBasedAnimationSequence</color>?";
        public AnimationFactoryMissingKeyException(string animationKey) : base(String.Format(ExceptionMessage, animationKey)) { }
    }
}
