/*
 * Runs coroutines written as IEnumerator<float> for the game passed to Initialize, optionally with
 * a string tag and a timing Segment. The tag overloads let PauseAll, ResumeAll and KillAll act on
 * a subset, and most of these calls return an int. Each Wait method returns a float, the same type
 * such coroutines yield, and covers waiting on another handle, a Unity operation, a predicate, a
 * nested coroutine or a delay.
 */
using System.Collections.Generic;
using CYDAVIK.CoroutineServices.V1.Core;
using CYDAVIK.CoroutineServices.V1.Interfaces;
using CYDAVIK.GameSdk.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Coroutines
{
    public interface IGameCoroutineService
    {
        void Initialize(IGame game);

        ICoroutineHandle Run(IEnumerator<float> coroutine);
        ICoroutineHandle Run(IEnumerator<float> coroutine, string overrideTag);
        ICoroutineHandle Run(IEnumerator<float> coroutine, Segment timing);
        ICoroutineHandle Run(IEnumerator<float> coroutine, Segment timing, string overrideTag);

        int PauseAll();
        int PauseAll(string overrideTag);
        int ResumeAll();
        int ResumeAll(string overrideTag);

        int KillCoroutine(ICoroutineHandle handle);
        void KillAll();
        int KillAll(string overrideTag);

        float WaitUntilDone(ICoroutineHandle otherCoroutine);
        float WaitUntilDone(CustomYieldInstruction operation);
        float WaitUntilDone(AsyncOperation asyncOperation);
        float WaitUntilDone(WWW wwwObject);
        float WaitForSeconds(float waitTime);
        
        void Dispose();
        float WaitWhile(System.Func<bool> predicate);
        float WaitUntilDone(IEnumerator<float> nestedCoroutine);
    }
}
