/*
 * Exposes coroutine control through the ICoroutineService interface by passing each call unchanged
 * to the static Timing class and returning its result as is. The constructor calls
 * Timing.InitializeInstance, so that step runs before any run, pause, kill or wait call made
 * through the instance. The class holds no fields, so all coroutine state lives behind the static
 * Timing, and separate service instances act on the same coroutines.
 */
using CYDAVIK.CoroutineServices.V1.External;
using System.Collections.Generic;
using UnityEngine;
using CYDAVIK.CoroutineServices.V1.Interfaces;
using CYDAVIK.CoroutineServices.V1.Core;

namespace CYDAVIK.CoroutineServices.V1
{
    public class CoroutineService:ICoroutineService
    {
        /// <summary>
        /// Creating a second service calls InitializeInstance again; whatever that does on repeat
        /// is decided by Timing.
        /// </summary>
        public CoroutineService()
        {
            Timing.InitializeInstance();
        }
        public void KillAllCoroutines()
        {
            Timing.KillAllCoroutines();
        }
        /// <summary>
        /// The int returned here and by the other kill, pause and resume methods is Timing's value,
        /// passed back without checks.
        /// </summary>
        public int KillCoroutines(ICoroutineHandle handle)
        {
            return Timing.KillCoroutines(handle);
        }
        public int KillCoroutines(string tag)
        {
            return Timing.KillCoroutines(tag);
        }
        /// <summary>
        /// Handle and tag go to Timing's combined overload together, not as two separate kills.
        /// </summary>
        public int KillCoroutines(ICoroutineHandle handle, string tag)
        {
            return Timing.KillCoroutines(handle,tag);
        }
        public int PauseCoroutines()
        {
            return Timing.PauseCoroutines();
        }
        public int PauseCoroutines(string tag)
        {
            return Timing.PauseCoroutines(tag);
        }
        public int ResumeCoroutines()
        {
            return Timing.ResumeCoroutines();
        }
        public int ResumeCoroutines(string tag)
        {
            return Timing.ResumeCoroutines(tag);
        }
        public ICoroutineHandle RunCoroutine(IEnumerator<float> coroutine)
        {
            return Timing.RunCoroutine(coroutine);
        }
        public ICoroutineHandle RunCoroutine(IEnumerator<float> coroutine, string tag)
        {
            return Timing.RunCoroutine(coroutine, tag);
        }
        /// <summary>
        /// The Segment value is handed to Timing untouched, and Timing decides what it selects.
        /// </summary>
        public ICoroutineHandle RunCoroutine(IEnumerator<float> coroutine, Segment timing)
        {
            return Timing.RunCoroutine(coroutine, timing);
        }
        public ICoroutineHandle RunCoroutine(IEnumerator<float> coroutine, Segment timing, string tag)
        {
            return Timing.RunCoroutine(coroutine,timing,tag);
        }
        /// <summary>
        /// The float results of all WaitForSeconds and WaitUntilDone overloads come straight from
        /// Timing, matching the IEnumerator&lt;float&gt; that RunCoroutine accepts.
        /// </summary>
        public float WaitForSeconds(float waitTime)
        {
            return Timing.WaitForSeconds(waitTime);
        }
        public float WaitUntilDone(ICoroutineHandle otherCoroutine)
        {
            return Timing.WaitUntilDone(otherCoroutine);
        }
        public float WaitUntilDone(CustomYieldInstruction operation)
        {
            return Timing.WaitUntilDone(operation);
        }
        public float WaitUntilDone(WWW wwwObject)
        {
            return Timing.WaitUntilDone(wwwObject);
        }
        public float WaitUntilDone(AsyncOperation asyncOperation)
        {
            return Timing.WaitUntilDone(asyncOperation);
        }
    }
}
