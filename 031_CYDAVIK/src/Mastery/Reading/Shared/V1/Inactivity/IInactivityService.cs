/*
 * Schedules prompt callbacks during inactivity; each is added with a delay measured from the
 * previous prompt and can be set to repeat.
 */
using System;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Inactivity
{
    public interface IInactivityService
    {
        long InactivityTimer { get; }
        int InactivityLevel { get; }

        void AddPrompt(float timeAfterPreviousPrompt, bool shouldRepeat, Func<IPromise> callback);
        void RestartTimer();
        void CancelTimer();
        void PauseTimer(bool toPause);
        void Dispose();
    }
}
