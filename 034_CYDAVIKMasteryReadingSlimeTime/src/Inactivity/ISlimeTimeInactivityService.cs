/*
 * Inactivity service: Setup, Restart (optionally immediate) and Dispose, a promise-returning
 * sequence registered per state through SetStateSequence, and the current state, idle time and
 * world controller.
 */
using CYDAVIK.Mastery.Reading.SlimeTime.GameWorld;
using CYDAVIK.Promises.V1.Interfaces;
using System;

namespace CYDAVIK.Mastery.Reading.SlimeTime.Inactivity
{
    internal interface ISlimeTimeInactivityService
    {
        void Setup();
        void Restart( bool immediate = false );
        void SetStateSequence( InactivityState state, Func<IPromise> sequence );
        InactivityState State { set; get; }
        void Dispose();
        long IdleTime { get; }
        IGameWorldController WorldController { set; get; }
    }
}
