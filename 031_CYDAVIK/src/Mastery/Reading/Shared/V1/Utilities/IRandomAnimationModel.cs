/*
 * Supplies the behaviour data and the animator state machine that random animations use.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.Animation;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Utilities
{
    public interface IRandomAnimationModel
    {
        RandomAnimBehaviorData BehaviorData { get; }
        AnimatorStateMachine AnimatorStateMachine { get; }
    }
}
