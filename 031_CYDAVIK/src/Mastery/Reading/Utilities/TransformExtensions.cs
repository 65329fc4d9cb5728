/*
 * Scale and move animations built on DOTween sequences, each wrapped in a promise so callers can
 * chain on completion or request cancellation. The Transform overloads hold all the logic; the
 * MonoBehaviour, GameObject and one-argument overloads forward to them. Every animating method
 * follows the same pattern: build a Sequence, play it, resolve the promise from the sequence's
 * completion, and on a cancel request stop the sequence if it is still running. The returned
 * promise is the chained Then result, whose callback kills or completes a sequence that is still
 * unfinished once the inner promise resolves.
 */
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using DG.Tweening;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Utilities
{
    public static class TransformExtensions
    {
        /// <summary>
        /// Scales to endingScale in three eased phases: overshoot up to bulgeAmount times the
        /// target, dip below it, then settle exactly on endingScale.
        /// </summary>
        public static IPromise PopOpen(
            this Transform transform,
            Vector3 endingScale,
            float bulgeAmount = 1.2f,
            float totalTime = 0.32f,
            float delay = 0f,
            TweenCallback onCompleteCallback = null)
        {
            // Scale factor for the dip phase, as a fraction of endingScale, taken after the bulge.
            float percentOvershootDown = 0.9f;
            // The three phase durations always sum to totalTime; with the default 0.32 seconds
            // they are 0.16, 0.08 and 0.08 seconds.
            float bulgeInSeconds = totalTime * 0.5f;
            float shrinkInSeconds = totalTime * 0.25f;
            float finishInSeconds = totalTime * 0.25f;

            // Example: endingScale (1,1,1) with bulgeAmount 1.2 gives a bulge of (1.2,1.2,1.2) and
            // a dip of (0.9,0.9,0.9).
            Vector3 bulgeScale = new Vector3(endingScale.x * bulgeAmount, endingScale.y * bulgeAmount, endingScale.z * bulgeAmount);
            Vector3 shrinkScale = new Vector3(endingScale.x * percentOvershootDown, endingScale.y * percentOvershootDown, endingScale.z * percentOvershootDown);

            var promise = new Promise();
            Sequence mySequence = DOTween.Sequence();
            // The delay is set on the first tween only, so it postpones the whole sequence without
            // stretching the later phases.
            mySequence.Append(transform.DOScale(bulgeScale, bulgeInSeconds).SetEase(Ease.OutQuad).SetDelay(delay));
            mySequence.Append(transform.DOScale(shrinkScale, shrinkInSeconds).SetEase(Ease.OutQuad));
            // The callback runs before the promise resolves, so it fires ahead of anything chained
            // on the returned promise.
            mySequence.Append(transform.DOScale(endingScale, finishInSeconds).SetEase(Ease.OutQuad).OnComplete(() => {
                onCompleteCallback?.Invoke();
                promise.Resolve();
            }));

            mySequence.Play();

            // Killing the sequence stops the scale wherever it is.
            promise.CancelRequested += (a, b) =>
            {
                if (!mySequence.IsComplete())
                {
                    mySequence.Kill();
                }
            };

            return promise.Then(() =>
            {
                if (!mySequence.IsComplete())
                {
                    mySequence.Kill();
                }
            });
        }

        /// <summary>
        /// Forwards to the Transform overload using this component's transform.
        /// </summary>
        public static IPromise PopOpen(
            this MonoBehaviour monoBehavior,
            Vector3 endingScale,
            float bulgeAmount = 1.2f,
            float totalTime = 0.32f,
            float delay = 0f,
            TweenCallback onCompleteCallback = null)
        {
            return PopOpen(monoBehavior.transform, endingScale, bulgeAmount, totalTime, delay, onCompleteCallback);
        }

        public static IPromise PopOpen(
            this GameObject gameObject,
            Vector3 endingScale,
            float bulgeAmount = 1.2f,
            float totalTime = 0.32f,
            float delay = 0f,
            TweenCallback onCompleteCallback = null)
        {
            return PopOpen(gameObject.transform, endingScale, bulgeAmount, totalTime, delay, onCompleteCallback);
        }

        /// <summary>
        /// Parameterless forms pop open to unit scale with all other arguments at their defaults.
        /// </summary>
        public static IPromise PopOpen(this Transform transform)
        {
            return PopOpen(transform, Vector3.one);
        }

        public static IPromise PopOpen(this MonoBehaviour monoBehavior)
        {
            return PopOpen(monoBehavior.transform, Vector3.one);
        }

        public static IPromise PopOpen(this GameObject gameObject)
        {
            return PopOpen(gameObject.transform, Vector3.one);
        }

        /// <summary>
        /// Bulges the current scale up by bulgeAmount, then shrinks it to zero, which hides the
        /// object visually.
        /// </summary>
        public static IPromise PopClose(
            this Transform transform,
            float bulgeAmount = 1.2f,
            float totalTime = 0.32f,
            float delay = 0f,
            TweenCallback onCompleteCallback = null)
        {
            // Defaults give 0.128 seconds of bulge and 0.192 seconds of shrink.
            float bulgeInSeconds = totalTime * 0.4f;
            float shrinkInSeconds = totalTime * 0.6f;

            // The bulge is based on the scale at the moment of the call, so a call made
            // mid-animation bulges from that partial scale.
            Vector3 beginningSize = transform.transform.localScale;
            Vector3 bulgeScale = new Vector3(beginningSize.x * bulgeAmount, beginningSize.y * bulgeAmount, beginningSize.z * bulgeAmount);

            var promise = new Promise();
            Sequence mySequence = DOTween.Sequence();
            mySequence.Append(transform.DOScale(bulgeScale, bulgeInSeconds).SetEase(Ease.OutQuad).SetDelay(delay));
            // Zero is the fixed end scale whatever the starting scale was.
            mySequence.Append(transform.DOScale(Vector3.zero, shrinkInSeconds).SetEase(Ease.OutQuad).OnComplete(() => {
                onCompleteCallback?.Invoke();
                promise.Resolve();
            }));
            mySequence.Play();

            promise.CancelRequested += (a, b) =>
            {
                if (!mySequence.IsComplete())
                {
                    mySequence.Kill();
                }
            };

            return promise.Then(() =>
            {
                if (!mySequence.IsComplete())
                {
                    mySequence.Kill();
                }
            });
        }

        public static IPromise PopClose(
            this MonoBehaviour monoBehavior,
            float bulgeAmount = 1.2f,
            float totalTime = 0.32f,
            float delay = 0f,
            TweenCallback onCompleteCallback = null)
        {
            return PopClose(monoBehavior.transform, bulgeAmount, totalTime, delay, onCompleteCallback);
        }

        public static IPromise PopClose(
            this GameObject gameObject,
            float bulgeAmount = 1.2f,
            float totalTime = 0.32f,
            float delay = 0f,
            TweenCallback onCompleteCallback = null)
        {
            return PopClose(gameObject.transform, bulgeAmount, totalTime, delay, onCompleteCallback);
        }

        /// <summary>
        /// Shakes the rotation about the X axis only, with up to 30 degrees, 5 vibrations, no
        /// randomness and fade-out enabled.
        /// </summary>
        public static IPromise Wiggle(
            this Transform transform,
            float totalTime = 1f,
            float delay = 0f,
            TweenCallback onCompleteCallback = null)
        {
            var promise = new Promise();
            Sequence mySequence = DOTween.Sequence();
            mySequence.Append(transform.DOShakeRotation(totalTime, new Vector3(30f, 0, 0), 5, 0, true));
            mySequence.Play();
            mySequence.OnComplete(() =>
            {
                promise.Resolve();
            });
            // Unlike the pop methods, cancellation fails a pending promise with an exception
            // before stopping the shake, so the animation's own completion can no longer resolve
            // it.
            promise.CancelRequested += (a, b) =>
            {
                if (promise.State == PromiseState.Pending)
                {
                    promise.Fail(new System.Exception());
                }

                if (!mySequence.IsComplete())
                {
                    mySequence.Kill();
                }
            };

            return promise.Then(() =>
            {
                if (!mySequence.IsComplete())
                {
                    mySequence.Kill();
                }
            });
        }

        /// <summary>
        /// Forwards to the Transform overload with every argument passed through.
        /// </summary>
        public static IPromise Wiggle(
            this MonoBehaviour monoBehaviour,
            float totalTime = 1f,
            float delay = 0f,
            TweenCallback onCompleteCallback = null)
        {
            return monoBehaviour.transform.Wiggle(totalTime, delay, onCompleteCallback);
        }

        /// <summary>
        /// GameObject shortcut of the transform Wiggle function
        /// </summary>
        public static IPromise Wiggle(
            this GameObject gameObject,
            float totalTime = 1f,
            float delay = 0f,
            TweenCallback onCompleteCallback = null)
        {
            return gameObject.transform.Wiggle(totalTime, delay, onCompleteCallback);
        }

        /// <summary>
        /// Plain static form, not an extension method, that runs the Transform overload with
        /// default arguments.
        /// </summary>
        public static IPromise Wiggle(Transform transform)
        {
            return transform.Wiggle();
        }

        /// <summary>
        /// Tweens the X position to the absolute value target, not an offset, over totalTime;
        /// localSpace picks the local or world position, and the Y and Z values are left untouched.
        /// </summary>
        public static IPromise Slide(
            this Transform transform,
            float target = 1.25f,
            float totalTime = 1f,
            float delay = 0f,
            bool localSpace = true,
            TweenCallback onCompleteCallback = null)
        {
            var promise = new Promise();
            Sequence mySequence = DOTween.Sequence();

            // Snapping is off in both branches, so the X position moves through fractional values.
            if (localSpace)
            {
                mySequence.Append(transform.DOLocalMoveX(target, totalTime, false));
            }
            else
            {
                mySequence.Append(transform.DOMoveX(target, totalTime, false));
            }
            
            mySequence.Play();

            mySequence.OnComplete(() =>
            {
                promise.Resolve();
            });

            // As in Wiggle, a pending promise is failed first, so the sequence finishing cannot
            // resolve it.
            promise.CancelRequested += (a, b) =>
            {
                if (promise.State == PromiseState.Pending)
                {
                    promise.Fail(new System.Exception());
                }

                if (!mySequence.IsComplete())
                {
                    // Complete jumps the transform straight to the target X instead of leaving it
                    // partway, as Kill would.
                    mySequence.Complete();
                }
            };

            // Any sequence still running at this point is likewise jumped to its end position.
            return promise.Then(() =>
            {
                if (!mySequence.IsComplete())
                {
                    mySequence.Complete();
                }
            });
        }

        /// <summary>
        /// MonoBehavior shortcut of the transform Slide function
        /// </summary>
        public static IPromise Slide(
            this MonoBehaviour monoBehaviour,
            float target = 1.25f,
            float totalTime = 1f,
            float delay = 0f,
            bool localSpace = true,
            TweenCallback onCompleteCallback = null)
        {
            return monoBehaviour.transform.Slide(target, totalTime, delay, localSpace, onCompleteCallback);
        }

        /// <summary>
        /// GameObject shortcut of the transform Slide function
        /// </summary>
        public static IPromise Slide(
            this GameObject gameObject,
            float target = 1.25f,
            float totalTime = 1f,
            float delay = 0f,
            bool localSpace = true,
            TweenCallback onCompleteCallback = null)
        {
            return gameObject.transform.Slide(target, totalTime, delay, localSpace, onCompleteCallback);
        }

        /// <summary>
        /// Plain static form that slides to the default local X of 1.25 over one second.
        /// </summary>
        public static IPromise Slide(Transform transform)
        {
            return transform.Slide();
        }
    }
}
