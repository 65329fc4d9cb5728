/*
 * Thrown by StoreCodeBasedAnimationSequence when MonoBehaviour is among the generic type's parent
 * types, so such types must be stored as prefabs instead.
 */
using System;

namespace CYDAVIK.AnimationSequencing.Exceptions
{
    public class AnimationSequenceFactoryCodeBasedAnimationSequenceWithMonoBehaviourException : Exception
    {
        private const string ExceptionMessage = "Can't run StoreCodeBasedAnimationSequence on a <color=lime>TAnimationSequenceType</color> of type <color=lime>{0}</color>, because that Type inherits Monobehaviour. Try running <color=lime>StoreAnimationSequence</color> instead";
        /// <summary>
        /// String.Format renders the Type through its ToString, which gives the full type name.
        /// </summary>
        public AnimationSequenceFactoryCodeBasedAnimationSequenceWithMonoBehaviourException(Type animationSequenceType) : base(String.Format(ExceptionMessage, animationSequenceType)) { }
    }
}
