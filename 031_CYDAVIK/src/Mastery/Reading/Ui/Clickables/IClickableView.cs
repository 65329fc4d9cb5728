/*
 * The same events, enable flag, transform and Dispose as IClickableController, here at view level.
 */
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Ui.Clickables
{
    public interface IClickableView : IView<IClickableModel>
    {
        event ClickableEventHandler ButtonDown;
        event ClickableEventHandler ButtonUp;
        event ClickableEventHandler ButtonClicked;

        bool IsEnabled { get; set; }
        Transform Transform { get; }
        void Dispose();
    }
}
