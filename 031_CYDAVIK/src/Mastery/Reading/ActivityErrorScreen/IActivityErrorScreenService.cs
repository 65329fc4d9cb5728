/*
 * Contract for an error popup: initialize it, show or hide it by promise, react to its back
 * button, and destroy it.
 */
using CYDAVIK.Promises.V1.Interfaces;
using System;

namespace CYDAVIK.Mastery.Reading.ActivityErrorScreen
{
    public interface IActivityErrorScreenService
    {
        IPromise Initialize();
        IPromise ShowPopup(bool toShow);
        Action BackButtonSelected { get; set; }
        IPromise Destroy();
        bool IsActive { get; }
    }
}
