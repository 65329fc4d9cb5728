/*
 * A promise that resolves after a fixed wait, run as a coroutine on the game coroutine service
 * under an optional tag. Run creates a new promise on each call and warns if one already existed.
 * Cancel kills the coroutine and fails the promise if it is still pending. If no coroutine service
 * was injected, Run returns a promise that never resolves by itself; only Cancel can fail it.
 */
using CYDAVIK.CoroutineServices.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using System;
using System.Collections.Generic;

namespace CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises
{
    public class WaitPromise : IWaitPromise
    {
        [Inject] private ILogService _logService;
        [Inject] private Coroutines.IGameCoroutineService _coroutineService;

        private readonly float _time;
        private readonly string _coroutineTag;

        private Promise _promise;
        private ICoroutineHandle _waitCoroutine;

        public WaitPromise(float time, string coroutineTag = null)
        {
            _time = time;
            _coroutineTag = coroutineTag;
        }

        public IPromise Run()
        {
            if (_promise is not null)
            {
                _logService.Warn("This WaitPromise has already been started. You are probably using it wrong");
            }

            _promise = new Promise();

            if (_coroutineService is not null)
            {
                _waitCoroutine = _coroutineService.Run(WaitForSeconds(), _coroutineTag);
            }
            return _promise;
        }

        /// <summary>
        /// Yields the service's wait for _time and then resolves the promise; killing the coroutine
        /// before then leaves the promise unresolved.
        /// </summary>
        private IEnumerator<float> WaitForSeconds()
        {
            yield return _coroutineService.WaitForSeconds(_time);

            _promise.Resolve();
        }

        /// <summary>
        /// Does nothing to a promise that has already resolved or failed; WaitPromiseService may
        /// pass one exception instance to many waits.
        /// </summary>
        public void Cancel(System.Exception exception)
        {
            if (_waitCoroutine is not null)
            {
                _coroutineService.KillCoroutine(_waitCoroutine);
            }
            if (_promise is not null && _promise.State == PromiseState.Pending)
            {
                _promise.Fail(exception);
            }
        }
    }
}
