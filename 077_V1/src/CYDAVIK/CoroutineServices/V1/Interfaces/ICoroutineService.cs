/*
 * Declares operations to start, pause, resume and kill coroutines written as float enumerators,
 * each optionally grouped by a string tag or given a Segment timing, plus wait helpers whose float
 * results match those enumerators' yield type.
 */
using System.Collections.Generic;
using CYDAVIK.CoroutineServices.V1.Core;
using UnityEngine;
namespace CYDAVIK.CoroutineServices.V1.Interfaces
{
    public interface ICoroutineService
    {
        /// <summary>
        /// The overloads without a Segment or tag leave the timing and grouping choice to the
        /// implementation.
        /// </summary>
        ICoroutineHandle RunCoroutine(IEnumerator<float> coroutine);

        ICoroutineHandle RunCoroutine(IEnumerator<float> coroutine, string tag);

        ICoroutineHandle RunCoroutine(IEnumerator<float> coroutine, Segment timing);

        ICoroutineHandle RunCoroutine(IEnumerator<float> coroutine, Segment timing, string tag);

        int PauseCoroutines();

        int PauseCoroutines(string tag);

        int ResumeCoroutines();

        int ResumeCoroutines(string tag);

        void KillAllCoroutines();

        int KillCoroutines(ICoroutineHandle handle);

        int KillCoroutines(string tag);

        int KillCoroutines(ICoroutineHandle handle, string tag);

        /// <summary>
        /// WaitUntilDone returns a float so a coroutine can yield its result directly.
        /// </summary>
        float WaitUntilDone(ICoroutineHandle otherCoroutine);

        float WaitUntilDone(CustomYieldInstruction operation);

        float WaitUntilDone(AsyncOperation asyncOperation);

        float WaitUntilDone(WWW wwwObject);

        float WaitForSeconds(float waitTime);
    }
}
