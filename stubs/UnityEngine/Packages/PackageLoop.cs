// Stand-in helper (no Unity counterpart): runs the packages' pending work (operations, web requests, players) each frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class PackageLoop
    {
        private static readonly List<Func<bool>> _steps = new List<Func<bool>>();

        // Calls step once per frame (in EngineLoop.Update) until it returns true.
        internal static void Add(Func<bool> step)
        {
            _steps.Add(step);
            // EngineLoop.Reset clears its events, so the handler is put back each time.
            EngineLoop.Update -= Run;
            EngineLoop.Update += Run;
        }

        private static void Run()
        {
            foreach (Func<bool> step in _steps.ToList())
            {
                bool done;
                try
                {
                    done = step();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                }
                if (done)
                {
                    _steps.Remove(step);
                }
            }
        }
    }
}
