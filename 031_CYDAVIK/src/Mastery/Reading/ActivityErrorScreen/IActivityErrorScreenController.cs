/*
 * Controller for the activity error screen view: shows or hides the popup through a promise,
 * reports IsActive, and exposes BackButtonSelected.
 */
using System;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;

namespace CYDAVIK.Mastery.Reading.ActivityErrorScreen {
    public interface IActivityErrorScreenController : IController<IActivityErrorScreenView> {
        IPromise ShowPopup(bool toShow);
        event Action BackButtonSelected;
        bool IsActive { get; }
    }
}
