/*
 * Loading screen controller: shows a transition or the screen by promise, sets the background and
 * text, holds the cancel callback and its visibility, and sets progress as a step out of a
 * maximum.
 */
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CYDAVIK.Mastery.Reading.LoadingScreen
{
    public interface ILoadingScreenController : IController<ILoadingScreenView>
    {
        IPromise ShowTransition(bool toShow);
        IPromise ShowScreen(bool toShow, Action cancelCallback, string pretestCID);
        void SetBackground(Sprite backgroundSprite);
        void SetText(string loadingText);
        Action CancelButtonSelected { get; set; }
        bool CancelButtonVisible { get; set; }
        void SetProgressBar(int step, int max);
    }
}
