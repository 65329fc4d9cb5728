/*
 * Controller over an IBackButtonView that shows or hides the menu by promise, sets the question
 * text, and raises events for the back, cancel, yes and no buttons.
 */
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using System;

namespace CYDAVIK.Mastery.Reading.BackButton
{
    public interface IBackButtonController : IController<IBackButtonView>
    {
        IPromise ShowMenu(bool toShow);
        void SetQuestionText(string text);

        event Action BackButtonSelected;
        event Action CancelButtonSelected;
        event Action YesButtonSelected;
        event Action NoButtonSelected;

        bool IsEnabled { get; set; }
    }
}
