/*
 * Thrown by StoreAndCreateCodeBasedAnimation when storing or creating fails; the original
 * exception is logged first and then replaced by this one, which carries only the key.
 */
using System;

namespace CYDAVIK.AnimationSequencing.Exceptions
{
    public class AnimationFactoryStoreAndCreateCodeBasedRecordException : Exception
    {
        private const string ExceptionMessage = "There was an error Storing the code based animation sequence with key on a Store and Create Code Based call (<color=lime>{0}</color>)";
        public AnimationFactoryStoreAndCreateCodeBasedRecordException(string animationKey) : base(String.Format(ExceptionMessage, animationKey)) { }
    }
}
