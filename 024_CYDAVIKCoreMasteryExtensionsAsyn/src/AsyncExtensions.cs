/*
 * Waits a given number of seconds, counting only frames in which the shared pause flag is off.
 * PausableDelay checks each player-loop update, adds Time.deltaTime while unpaused, and cancels
 * its own token to end the loop once the total reaches the target. SetPauseState sets the flag
 * that every running delay reads.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Linq;
using UnityEngine;

namespace CYDAVIK.Core.Mastery.Extensions.AsyncExtensions
{
    public static class AsyncExtensions
    {
        /// <summary>
        /// Each PausableDelay call links this token into the wait; cancelling it ends every wait.
        /// </summary>
        public static CancellationTokenSource DisposalCancellationTokenSource = new CancellationTokenSource();

        /// <summary>
        /// Shared by every running delay; while true, frames are filtered out and no timer
        /// advances.
        /// </summary>
        private static bool _isPaused;

        public static void SetPauseState(bool isPaused)
        {
            _isPaused = isPaused;
        }

        public static async UniTask PausableDelay(
            this float seconds,
            CancellationToken externalCancellationToken = default
        )
        {
            // The internal source ends the update loop when the time is up; the linked source
            // fires if either the caller token or the disposal source is cancelled.
            CancellationTokenSource internalCancellationTokenSource = new(),
                linkedCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(
                    externalCancellationToken,
                    DisposalCancellationTokenSource.Token
                );
            CancellationToken internalCancellationToken =
                internalCancellationTokenSource.Token,
                linkedCancellationToken = linkedCancellationTokenSource.Token;

            var timer = 0f;

            await UniTaskAsyncEnumerable
                .EveryUpdate()
                .Where(_ => !_isPaused)
                .ForEachAwaitAsync(async _ =>
                    {
                        // External or disposal cancellation throws OperationCanceledException
                        // here, ending the delay early.
                        if (linkedCancellationTokenSource.IsCancellationRequested)
                        {
                            linkedCancellationToken.ThrowIfCancellationRequested();
                            await linkedCancellationToken.WaitUntilCanceled();
                            linkedCancellationTokenSource.Dispose();
                        }

                        // Example: with seconds = 1 and 0.25 s per unpaused frame, four frames
                        // bring timer to 1, and the fifth takes the else branch.
                        if (timer < seconds)
                            timer += Time.deltaTime;
                        else
                        {
                            timer = 0f;
                            // Cancelling the token given to ForEachAwaitAsync stops the
                            // enumeration.
                            internalCancellationTokenSource.Cancel();
                            await internalCancellationToken.WaitUntilCanceled();
                            internalCancellationTokenSource.Dispose();
                            linkedCancellationTokenSource.Dispose();
                        }
                    },
                    internalCancellationToken
                );
        }
    }
}
