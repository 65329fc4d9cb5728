/*
 * Keeps every started coroutine as a Routine in the single instance's list. RunCoroutine creates
 * the hidden instance on demand, adds the routine and steps it at once; each engine callback then
 * calls Run for its segment, which steps routines whose resume time has passed. Step records the
 * routine being advanced in _current, so a WaitUntilDone made inside it attaches its condition to
 * that routine through Hold. Kill, pause and resume only set flags through Apply.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.CoroutineServices.V1.Core;
using CYDAVIK.CoroutineServices.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.CoroutineServices.V1.External
{
    /// <summary>
    /// Runs IEnumerator&lt;float&gt; coroutines from a hidden object's Update, FixedUpdate and LateUpdate.
    /// A coroutine runs to its first yield when started; the value it yields is the time
    /// (Time.time) at which it continues, so 0 or WaitForOneFrame means the next frame and
    /// WaitForSeconds(s) gives now + s. WaitUntilDone returns NaN and holds the running coroutine
    /// until the awaited thing is done.
    /// </summary>
    public class Timing : MonoBehaviour
    {
        /// <summary>
        /// Negative infinity is below any Time.time, so the routine steps on the next Run pass; the
        /// Frame check stops a second step in the same frame.
        /// </summary>
        public const float WaitForOneFrame = float.NegativeInfinity;

        private static Timing _instance;
        /// <summary>
        /// Null outside Step, so a WaitUntilDone made outside a coroutine attaches nothing.
        /// </summary>
        private static Routine _current;
        private readonly List<Routine> _routines = new List<Routine>();

        private class Routine
        {
            public IEnumerator<float> Coroutine;
            public CoroutineHandle Handle;
            public Segment Segment;
            public string Tag;
            /// <summary>
            /// A NaN yield is stored here as 0.
            /// </summary>
            public float ResumeAt;
            /// <summary>
            /// While this returns true the routine is skipped; once it returns false it is cleared,
            /// and the routine can step in the same pass.
            /// </summary>
            public Func<bool> KeepWaiting;
            /// <summary>
            /// Limits each routine to one step per frame, even when FixedUpdate runs several times
            /// in a frame.
            /// </summary>
            public int Frame;
            public bool Paused;
            public bool Done;
        }

        public static void InitializeInstance()
        {
            if (_instance == null)
            {
                GameObject controller = new GameObject("Timing Controller");
                DontDestroyOnLoad(controller);
                _instance = controller.AddComponent<Timing>();
            }
        }

        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine)
        {
            return RunCoroutine(coroutine, Segment.Update, null);
        }

        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine, string tag)
        {
            return RunCoroutine(coroutine, Segment.Update, tag);
        }

        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine, Segment segment)
        {
            return RunCoroutine(coroutine, segment, null);
        }

        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine, Segment segment, string tag)
        {
            InitializeInstance();
            Routine routine = new Routine { Coroutine = coroutine, Handle = new CoroutineHandle(), Segment = segment, Tag = tag };
            _instance._routines.Add(routine);
            // Code up to the first yield runs before the handle is returned; if it finishes or
            // throws, the routine is already Done.
            Step(routine);
            return routine.Handle;
        }

        public static float WaitForSeconds(float waitTime)
        {
            // E.g. at Time.time 10, WaitForSeconds(2.5) gives 12.5, and the routine steps on the
            // first frame where Time.time >= 12.5.
            return Time.time + waitTime;
        }

        public static float WaitUntilDone(ICoroutineHandle otherCoroutine)
        {
            // Yields 0 (the next frame) when there is no instance or no live routine with this
            // handle.
            Routine other = _instance == null ? null : _instance._routines.Find(r => r.Handle == otherCoroutine && !r.Done);
            return other == null ? 0f : Hold(() => !other.Done);
        }

        public static float WaitUntilDone(CustomYieldInstruction operation)
        {
            return Hold(() => operation.keepWaiting);
        }

        public static float WaitUntilDone(WWW wwwObject)
        {
            return Hold(() => wwwObject.keepWaiting);
        }

        public static float WaitUntilDone(AsyncOperation asyncOperation)
        {
            return Hold(() => !asyncOperation.isDone);
        }

        public static void KillAllCoroutines()
        {
            Apply(r => true, r => r.Done = true);
        }

        public static int KillCoroutines(ICoroutineHandle handle)
        {
            return Apply(r => r.Handle == handle, r => r.Done = true);
        }

        public static int KillCoroutines(string tag)
        {
            return Apply(r => r.Tag == tag, r => r.Done = true);
        }

        public static int KillCoroutines(ICoroutineHandle handle, string tag)
        {
            return Apply(r => r.Handle == handle && r.Tag == tag, r => r.Done = true);
        }

        public static int PauseCoroutines()
        {
            return Apply(r => true, r => r.Paused = true);
        }

        public static int PauseCoroutines(string tag)
        {
            return Apply(r => r.Tag == tag, r => r.Paused = true);
        }

        public static int ResumeCoroutines()
        {
            return Apply(r => true, r => r.Paused = false);
        }

        public static int ResumeCoroutines(string tag)
        {
            return Apply(r => r.Tag == tag, r => r.Paused = false);
        }

        // SlowUpdate coroutines run with the Update ones.
        private void Update()
        {
            Run(Segment.Update);
            Run(Segment.SlowUpdate);
        }

        private void FixedUpdate()
        {
            Run(Segment.FixedUpdate);
        }

        private void LateUpdate()
        {
            Run(Segment.LateUpdate);
        }

        private void Run(Segment segment)
        {
            // Loops over a copy so kills and starts during a step don't disturb the iteration.
            foreach (Routine routine in _routines.ToArray())
            {
                if (routine.Done || routine.Paused || routine.Segment != segment || routine.Frame == Time.frameCount)
                    continue;

                if (routine.KeepWaiting != null)
                {
                    if (routine.KeepWaiting())
                        continue;
                    routine.KeepWaiting = null;
                }

                if (Time.time >= routine.ResumeAt)
                    Step(routine);
            }

            // Removes Done routines of every segment, not only this one.
            _routines.RemoveAll(r => r.Done);
        }

        private static void Step(Routine routine)
        {
            Routine previous = _current;
            _current = routine;
            routine.Frame = Time.frameCount;
            try
            {
                if (!routine.Coroutine.MoveNext())
                    routine.Done = true;
                else
                    routine.ResumeAt = float.IsNaN(routine.Coroutine.Current) ? 0f : routine.Coroutine.Current;
            }
            catch (Exception exception)
            {
                // An exception ends only this routine and is logged.
                routine.Done = true;
                Debug.LogException(exception);
            }
            finally
            {
                // Restores the outer routine when a coroutine is started from inside another's
                // step.
                _current = previous;
            }
        }

        private static float Hold(Func<bool> keepWaiting)
        {
            if (_current != null)
                _current.KeepWaiting = keepWaiting;
            // NaN makes Step set ResumeAt to 0, so only KeepWaiting gates the wait.
            return float.NaN;
        }

        private static int Apply(Func<Routine, bool> match, Action<Routine> action)
        {
            int count = 0;
            if (_instance == null)
                return count;

            foreach (Routine routine in _instance._routines)
            {
                // Done routines are not counted, so killing an already killed handle returns 0.
                if (!routine.Done && match(routine))
                {
                    action(routine);
                    count++;
                }
            }

            return count;
        }
    }
}
