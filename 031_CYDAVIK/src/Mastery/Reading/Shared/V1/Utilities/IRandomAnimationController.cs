/*
 * Controller that can be switched on or off, can force one random animation parameter to fire, and
 * can finish the current iteration set.
 */
using CYDAVIK.SpruceMVC.Interfaces;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Utilities
{
    public interface IRandomAnimationController : IController<IRandomAnimationModel, IRandomAnimationView>
    {
        void ForceTriggerAnimation(RandomAnimParameter parameter);
        void ForceCompleteIterationSet();

        bool IsEnabled { get; set; }
    }
}
