/*
 * Extends the shared inactivity service with a call that registers a promise-returning feedback
 * function.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.Inactivity;
using CYDAVIK.Promises.V1.Interfaces;
using System;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.Inactivity
{
    internal interface IWordBirdInactivityService : IInactivityService
    {
        void SetupFeedbackCallback(Func<IPromise> inactivityCallback);
    }
}
