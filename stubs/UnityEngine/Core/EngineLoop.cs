// Stand-in for Unity's player loop: the host (or a test) runs one frame per Tick; messages, coroutines and destroys follow it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    internal static class EngineLoop
    {
        private static readonly List<Behaviour> _behaviours = new List<Behaviour>();
        private static readonly HashSet<Behaviour> _registered = new HashSet<Behaviour>();
        private static readonly List<Behaviour> _startQueue = new List<Behaviour>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<(Object target, float due)> _destroyQueue = new List<(Object, float)>();
        private static readonly List<Action> _posted = new List<Action>();
        private static readonly FrameContext _context = new FrameContext();
        private static string _assetsRoot;

        internal static event Action Update;
        internal static event Action LateUpdate;
        internal static event Action EndOfFrame;

        internal static bool QuitRequested { get; set; }

        // Raised when a test resets the engine: stand-ins holding the app's subscribers drop them, as a new process would.
        internal static event Action Resetting;

        internal static string AssetsRoot
        {
            get { return _assetsRoot ??= FindAssetsRoot(); }
            set { _assetsRoot = value; }
        }

        private static string FindAssetsRoot()
        {
            string env = Environment.GetEnvironmentVariable("CYDAVIK_ASSETS");
            if (!string.IsNullOrEmpty(env))
            {
                return env;
            }
            foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
            {
                for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    if (File.Exists(Path.Combine(dir.FullName, "CYDAVIK.csproj")))
                    {
                        return Path.Combine(dir.FullName, "Assets");
                    }
                }
            }
            return Path.Combine(Directory.GetCurrentDirectory(), "Assets");
        }

        // Runs work at the start of the next frame.
        internal static void Post(Action action)
        {
            lock (_posted)
            {
                _posted.Add(action);
            }
        }

        internal static void Register(Behaviour behaviour)
        {
            if (_registered.Add(behaviour))
            {
                _behaviours.Add(behaviour);
            }
            if (!behaviour._started && !_startQueue.Contains(behaviour))
            {
                _startQueue.Add(behaviour);
            }
        }

        internal static void AddCoroutine(Coroutine coroutine)
        {
            _coroutines.Add(coroutine);
        }

        internal static void QueueDestroy(Object target, float delay)
        {
            if (!_destroyQueue.Any(d => ReferenceEquals(d.target, target)))
            {
                _destroyQueue.Add((target, Time.time + delay));
            }
        }

        // One frame: posted work, Start, FixedUpdate, triggers, Update, coroutines, awaited continuations, LateUpdate,
        // destroys, end-of-frame coroutines, then the frame count goes up.
        internal static void Tick(float deltaTime = 1f / 30f)
        {
            SynchronizationContext.SetSynchronizationContext(_context);
            _context._thread = Thread.CurrentThread;
            Time.Advance(deltaTime);

            List<Action> posted;
            lock (_posted)
            {
                posted = _posted.ToList();
                _posted.Clear();
            }
            foreach (Action action in posted)
            {
                Run(action);
            }

            RunStarts();
            Time._fixedAccumulator += Time.deltaTime;
            // At most five FixedUpdate steps run per Tick, and any backlog left after them is then
            // discarded. Unity limits this catch-up through Time.maximumDeltaTime instead.
            for (int i = 0; i < 5 && Time._fixedAccumulator >= Time.fixedDeltaTime; i++)
            {
                Time._fixedAccumulator -= Time.fixedDeltaTime;
                CallAll("FixedUpdate");
            }
            if (Time._fixedAccumulator >= Time.fixedDeltaTime)
            {
                Time._fixedAccumulator = 0f;
            }
            // The physics pass runs once per Tick after the fixed steps, even when no FixedUpdate
            // call ran or several did. Unity steps physics after each FixedUpdate call.
            Physics.Simulate(_behaviours);

            RunStarts();
            CallAll("Update");
            Run(Update);
            RunCoroutines(false);
            _context.Drain();
            CallAll("LateUpdate");
            Run(LateUpdate);
            RunDestroys();
            RunCoroutines(true);
            Run(EndOfFrame);
            _behaviours.RemoveAll(b => b._destroyed);
            _registered.RemoveWhere(b => b._destroyed);
            Time.frameCount++;
        }

        private static void RunStarts()
        {
            for (int round = 0; round < 10 && _startQueue.Count > 0; round++)
            {
                List<Behaviour> queue = _startQueue.ToList();
                _startQueue.Clear();
                foreach (Behaviour behaviour in queue)
                {
                    if (behaviour._active && !behaviour._started && !behaviour._destroyed)
                    {
                        behaviour._started = true;
                        Messages.Call(behaviour, "Start");
                    }
                }
            }
        }

        private static void CallAll(string message)
        {
            foreach (Behaviour behaviour in _behaviours.ToList())
            {
                if (behaviour._active && !behaviour._destroyed && behaviour._started)
                {
                    Messages.Call(behaviour, message);
                }
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine coroutine in _coroutines.ToList())
            {
                if (coroutine.Ready(endOfFrame))
                {
                    coroutine.Step();
                }
            }
            _coroutines.RemoveAll(c => c._done);
        }

        private static void RunDestroys()
        {
            List<(Object target, float due)> due = _destroyQueue.Where(d => d.due <= Time.time).ToList();
            _destroyQueue.RemoveAll(d => d.due <= Time.time);
            foreach ((Object target, float _) in due)
            {
                if (Object.IsAlive(target))
                {
                    target.DestroyNow();
                }
            }
        }

        // Runs each handler on its own, so one that throws (logged) does not stop the others.
        private static void Run(Action action)
        {
            foreach (Action handler in action?.GetInvocationList() ?? Array.Empty<Delegate>())
            {
                try
                {
                    handler();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        // ---- what the host reports about the application ----

        internal static void ApplicationPause(bool paused)
        {
            SendToAll("OnApplicationPause", paused);
        }

        internal static void ApplicationFocus(bool focused)
        {
            SendToAll("OnApplicationFocus", focused);
            Application.RaiseFocusChanged(focused);
        }

        internal static void ApplicationQuit()
        {
            Application.RaiseQuitting();
            foreach (Behaviour behaviour in _behaviours.ToList())
            {
                if (!behaviour._destroyed)
                {
                    Messages.Call(behaviour, "OnApplicationQuit");
                }
            }
            QuitRequested = true;
        }

        private static void SendToAll(string message, bool value)
        {
            foreach (Behaviour behaviour in _behaviours.ToList())
            {
                if (behaviour._active && !behaviour._destroyed)
                {
                    Messages.Call(behaviour, message, value);
                }
            }
        }

        // Tests: destroys every object and brings time, queues and scenes back to the start.
        internal static void Reset()
        {
            Resetting?.Invoke();
            foreach (GameObject go in GameObject.All.Where(g => g._transform._parent == null).ToList())
            {
                Object.DestroyImmediate(go);
            }
            _behaviours.Clear();
            _registered.Clear();
            _startQueue.Clear();
            _coroutines.Clear();
            _destroyQueue.Clear();
            lock (_posted)
            {
                _posted.Clear();
            }
            _context.Clear();
            Update = null;
            LateUpdate = null;
            EndOfFrame = null;
            QuitRequested = false;
            Time.ResetTime();
            Input.ResetInput();
            SceneManagement.SceneManager.ResetScenes();
            AssetStore.Clear();
            PlayerPrefs.Reload();
        }

        // The frame loop's SynchronizationContext: continuations posted to it run inside Tick on the loop's thread.
        private sealed class FrameContext : SynchronizationContext
        {
            private readonly ConcurrentQueue<(SendOrPostCallback, object)> _queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
            internal Thread _thread;

            public override void Post(SendOrPostCallback d, object state)
            {
                _queue.Enqueue((d, state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == _thread)
                {
                    d(state);
                    return;
                }
                using (ManualResetEventSlim done = new ManualResetEventSlim())
                {
                    Post(s =>
                    {
                        d(s);
                        done.Set();
                    }, state);
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }

            internal void Drain()
            {
                int count = _queue.Count;
                for (int i = 0; i < count && _queue.TryDequeue(out (SendOrPostCallback callback, object state) item); i++)
                {
                    try
                    {
                        item.callback(item.state);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }

            internal void Clear()
            {
                _queue.Clear();
            }
        }
    }
}
