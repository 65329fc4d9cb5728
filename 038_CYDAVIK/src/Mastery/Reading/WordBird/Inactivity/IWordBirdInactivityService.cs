/*
 * Lists the idle prompts the game can be in. It also declares a service that maps each state to a
 * sequence returning a promise, tracks the current state, idle time and world reference, and is
 * set up, restarted and disposed by its owner.
 */
using CYDAVIK.Mastery.Reading.WordBird.GameWorld;
using CYDAVIK.Promises.V1.Interfaces;
using System;

namespace CYDAVIK.Mastery.Reading.WordBird.Inactivity
{
    internal enum InactivityState
    {
        None,
        PendulumInitial,
        PendulumSubsequent,
        DragTile,
        DoneButton,
        TapTheCheckMark,
        TutorialTapCheckMark,
        WA0Idle,
        WA1Idle,
        WA2Idle,
        DragLetterXHere,
        DragLetterXToTheBox,
        DragTheSlider,
        DragItToTheXSpot,
        Blend,
    }
    
    //Interface for streamlining Inactivity in BirdHouse games
    internal interface IWordBirdInactivityService
    {
        void Setup();
        void Restart(bool fromSet = false);
        void SetStateSequence(InactivityState state, Func<IPromise> sequence);
        InactivityState State { get; set; }
        void Dispose();
        long IdleTime { get; }
        IGameWorldController WorldController { get; set; }
    }
}
