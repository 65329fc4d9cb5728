/*
 * Declares the chickadee controller: setup, a tap callback, toggles for interactivity and idle
 * breaks, and encouragement audio returned as a promise that callers can wait on.
 */
using System;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.Chickadee
{
    internal interface IChickadeeController : IController<IChickadeeView>
    {
        void SetupChickadee();

        void SetupChickadeeTapCallback(Action tap);

        void ToggleChickadeeInteractivity(bool active);

        IPromise PlayChickadeeEncouragementAudio();

        void ToggleChickadeeIdleBreaks(bool active);
    }
}
