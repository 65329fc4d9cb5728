/*
 * Loading screen service: Initialize and Destroy bracket its use, and ShowFlash and ShowScreen
 * return promises. The cancel button is enabled with a callback or disabled, and progress is set
 * or advanced.
 */
using CYDAVIK.Promises.V1.Interfaces;
using System;

namespace CYDAVIK.Mastery.Reading.LoadingScreen
{
    public interface ILoadingScreenService
    {
        IPromise ShowFlash(bool toShow);
        IPromise ShowScreen(bool toShow, Action cancelCallback = null, string pretestCID = "");
        IPromise Initialize(Action cancelCallback = null);
        IPromise Destroy();
        void DisableCancelButton(bool hide = true);
        void EnableCancelButton(Action cancelCallback);
        void SetProgressBar(int step, int max);
        void AdvanceProgressBar();
    }
}
