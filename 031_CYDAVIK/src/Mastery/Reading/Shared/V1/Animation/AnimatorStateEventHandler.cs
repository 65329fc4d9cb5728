/*
 * Delegate for animator state events that receives a sender and args.
 */
namespace CYDAVIK.Mastery.Reading.Shared.V1.Animation
{
    public delegate void AnimatorStateEventHandler(object sender, AnimatorStateEventArgs args);
}
