/*
 * Thrown by StoreAndCreateAnimationInstance when storing or creating a prefab-based sequence
 * fails; the original exception is logged first and then replaced by this one naming the key.
 */
using System;

namespace CYDAVIK.AnimationSequencing.Exceptions
{
    public class AnimationFactoryStoreAndCreatePrefabRecordException : Exception
    {
        private const string ExceptionMessage = "There was an error Storing the animation sequence with key on a Store and Create Prefab call (<color=lime>{0}</color>)";
        public AnimationFactoryStoreAndCreatePrefabRecordException(string animationKey) : base(String.Format(ExceptionMessage, animationKey)) { }
    }
}
