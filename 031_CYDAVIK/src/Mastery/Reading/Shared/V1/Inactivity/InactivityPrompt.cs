/*
 * Describes one inactivity prompt: how long to wait after the previous prompt, whether to repeat
 * at that interval, and the callback whose returned promise InactivityService waits on before it
 * counts time again.
 */
using System;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Inactivity
{
    public class InactivityPrompt
    {
        public float TimeAfterPreviousPrompt { get; private set; }
        public bool ShouldRepeat { get; private set; }
        public Func<IPromise> Callback { get; private set; }

        public InactivityPrompt(float timeAfterPreviousPrompt, bool shouldRepeat, Func<IPromise> callback )
        {
            TimeAfterPreviousPrompt = timeAfterPreviousPrompt;
            ShouldRepeat = shouldRepeat;
            Callback = callback;
        }
    }
}
