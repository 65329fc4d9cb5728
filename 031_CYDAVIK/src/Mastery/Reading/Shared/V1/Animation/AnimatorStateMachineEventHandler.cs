/*
 * Delegate for animator state machine events that receives a sender and args.
 */
namespace CYDAVIK.Mastery.Reading.Shared.V1.Animation
{
    public delegate void AnimatorStateMachineEventHandler(object sender, AnimatorStateMachineEventArgs args);
}
