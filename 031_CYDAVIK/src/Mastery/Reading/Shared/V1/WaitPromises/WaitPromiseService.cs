/*
 * Creates injected WaitPromise instances and tracks the running ones by coroutine tag, so that all
 * waits sharing a tag can be cancelled together. Run records tagged waits and removes each one
 * when its promise resolves, dropping the tag once its list is empty. Untagged waits are never
 * tracked and cannot be cancelled through Cancel.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Activities;
using CYDAVIK.Mastery.Reading.Activities.Payloads;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using System;
using System.Collections.Generic;

namespace CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises
{
    public class WaitPromiseService : IWaitPromiseService
    {
        [Inject] private IContainer _container;
        [Inject] private ILogService _logService;
        [Inject] private IReadingActivityService _activityService;

        /// <summary>
        /// Maps a tag to the waits started with it that have neither resolved nor been cancelled. A
        /// tag is removed when its list empties.
        /// </summary>
        private Dictionary<string, List<IWaitPromise>> _runningWaitPromises;

        public WaitPromiseService()
        {
            _runningWaitPromises = new Dictionary<string, List<IWaitPromise>>();
        }

        /// <summary>
        /// If injection throws, an uninjected WaitPromise is returned instead; with no coroutine
        /// service it never resolves by itself.
        /// </summary>
        public IWaitPromise Create(float time, string coroutineTag = null)
        {
            try
            {
                WaitPromise waitPromise = new WaitPromise(time, coroutineTag);
                _container.Injector.Inject(waitPromise);
                return waitPromise;
            }
            catch
            {
                return new WaitPromise(time, coroutineTag);
            }
        }

        public IPromise Run(float time, string coroutineTag = null)
        {
            IWaitPromise waitPromise = Create(time, coroutineTag);

            // A null or empty tag skips tracking.
            if (!string.IsNullOrEmpty(coroutineTag))
            {
                if (!_runningWaitPromises.ContainsKey(coroutineTag))
                {
                    _runningWaitPromises[coroutineTag] = new List<IWaitPromise>();
                }
                _runningWaitPromises[coroutineTag].Add(waitPromise);
            }

            // Chain passes the wait and its tag to OnRunCompleted once the wait resolves, so the
            // returned promise resolves only after the bookkeeping is done.
            return waitPromise.Run().Chain(OnRunCompleted, waitPromise, coroutineTag);
        }

        private IPromise OnRunCompleted(IWaitPromise waitPromise, string coroutineTag)
        {
            if (string.IsNullOrEmpty(coroutineTag))
            {
                return Promise.Resolved();
            }

            // An unknown tag is reported as an error, but the method still resolves so the
            // caller's chain continues.
            if (!_runningWaitPromises.ContainsKey(coroutineTag))
            {
                string message = $"No WaitPromises with tag {coroutineTag} are currently running. The WaitPromises may have already been cancelled.";
                _logService.Fatal(message);
                _activityService.ReportError(ErrorSeverity.ERROR, message);
                return Promise.Resolved();
            }

            _runningWaitPromises[coroutineTag].Remove(waitPromise);
            if (_runningWaitPromises[coroutineTag].Count == 0)
            {
                _runningWaitPromises.Remove(coroutineTag);
            }

            return Promise.Resolved();
        }

        public void Cancel(string coroutineTag)
        {
            if (string.IsNullOrEmpty(coroutineTag))
            {
                return;
            }

            _logService.InfoFormat("Cancelling all WaitPromises with tag {0}...", coroutineTag);

            if (!_runningWaitPromises.ContainsKey(coroutineTag))
            {
                _logService.InfoFormat("No WaitPromises with tag {0} are currently running.", coroutineTag);
                return;
            }


            List<IWaitPromise> waitPromises = _runningWaitPromises[coroutineTag];

            // One exception instance is shared by every wait cancelled under this tag.
            Exception exception = new Exception("WaitPromise was cancelled.");

            foreach (IWaitPromise waitPromise in waitPromises)
            {
                waitPromise.Cancel(exception);
            }

            // The tag is removed after cancelling, so a later Run with the same tag starts a fresh
            // list.
            _runningWaitPromises.Remove(coroutineTag);
        }
    }
}
