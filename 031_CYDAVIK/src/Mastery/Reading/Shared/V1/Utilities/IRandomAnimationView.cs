/*
 * View that fires a given animation parameter and raises events on destroy, disable and enable, so
 * a controller can react.
 */
using System;
using CYDAVIK.SpruceMVC.Interfaces;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Utilities
{
    public interface IRandomAnimationView : IView<IRandomAnimationModel>
    {
        void TriggerAnimation(RandomAnimParameter parameter);

        event EventHandler Destroyed;
        event EventHandler Disabled;
        event EventHandler Enabled;
        bool IsEnabled { get; set; }
    }
}
