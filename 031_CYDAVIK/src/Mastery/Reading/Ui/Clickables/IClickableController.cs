/*
 * Controller for a clickable object: it raises down, up and clicked events through the delegate
 * declared here, can be switched on or off, and is disposed explicitly.
 */
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Ui.Clickables
{
    public delegate void ClickableEventHandler(object sender, ClickableEventArgs args);

    public interface IClickableController : IController<IClickableModel, IClickableView>
    {
        event ClickableEventHandler ButtonDown;
        event ClickableEventHandler ButtonUp;
        event ClickableEventHandler ButtonClicked;

        bool IsEnabled { get; set; }
        Transform Transform { get; }
        void Dispose();
    }
}
