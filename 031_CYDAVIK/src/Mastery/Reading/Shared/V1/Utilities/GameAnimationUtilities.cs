/*
 * Extension methods that wobble a transform around its local z axis until a promise leaves the
 * pending state, then ease the rotation back to where it started. Each overload creates the
 * promise, starts the wobble coroutine on the given coroutine service and returns the promise.
 * Overloads without animTime leave the promise pending until the caller resolves it, so the wobble
 * runs until then. Overloads with animTime start a second coroutine that resolves it after that
 * delay. Both coroutines share only the promise.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Utilities.Collections;
using UnityEngine;
using DG.Tweening;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Utilities {
  public static class GameAnimationUtilities {
    /// <summary>
    /// Unbounded: the wobble stops only when the returned promise is resolved or rejected
    /// elsewhere.
    /// </summary>
    public static IPromise Wiggle(this Transform transform, IGameCoroutineService coroutineService) {
      var wigglePromise = new Promise();

      coroutineService.Run(
        WiggleTransform(
          transform,
          wigglePromise));

      return wigglePromise;
    }

    /// <summary>
    /// Reads .transform immediately, so the component must exist when this is called.
    /// </summary>
    public static IPromise Wiggle(this MonoBehaviour monoBehaviour, IGameCoroutineService coroutineService) {
      var wigglePromise = new Promise();

      coroutineService.Run(
        WiggleTransform(
          monoBehaviour.transform,
          wigglePromise));

      return wigglePromise;
    }

    public static IPromise Wiggle(this GameObject gameObject, IGameCoroutineService coroutineService) {
      var wigglePromise = new Promise();

      coroutineService.Run(
        WiggleTransform(
          gameObject.transform,
          wigglePromise));

      return wigglePromise;
    }

    /// <summary>
    /// The promise resolves after animTime unless it has already settled. Higher intensity speeds
    /// up the wobble but does not widen it.
    /// </summary>
    public static IPromise Wiggle(this Transform transform, IGameCoroutineService coroutineService, float animTime,
      float intensity = 3) {
      var wigglePromise = new Promise();

      coroutineService.Run(
        WiggleTransform(
              transform,
              wigglePromise,
              intensity)
            );

      coroutineService.Run(
        EndAfterTime(
              coroutineService,
              wigglePromise,
              animTime));

      return wigglePromise;
    }

    public static IPromise Wiggle(this MonoBehaviour monoBehaviour, IGameCoroutineService coroutineService, float animTime,
      float intensity = 3) {
      var wigglePromise = new Promise();

      coroutineService.Run(
        WiggleTransform(
              monoBehaviour.transform,
              wigglePromise,
              intensity)
      );

      coroutineService.Run(
        EndAfterTime(
              coroutineService,
              wigglePromise,
              animTime));

      return wigglePromise;
    }

    public static IPromise Wiggle(this GameObject gameObject, IGameCoroutineService coroutineService, float animTime,
      float intensity = 3) {
      var wigglePromise = new Promise();

      coroutineService.Run(
        WiggleTransform(
          gameObject.transform,
          wigglePromise,
          intensity)
      );

      coroutineService.Run(
        EndAfterTime(
          coroutineService,
          wigglePromise,
              animTime));

      return wigglePromise;
    }

    static System.Collections.Generic.IEnumerator<float> EndAfterTime(IGameCoroutineService coroutineService, IPromise promise, float animTime) {
      yield return coroutineService.WaitForSeconds(animTime);
      
      // The pattern check also covers a null promise, and it avoids resolving a promise that was
      // already settled externally.
      if (promise is { State: PromiseState.Pending }) {
        promise.Resolve();
      }
    }
    
    /// <summary>
    /// Reads the promise state on every resume, so settling it by any path ends the loop.
    /// </summary>
    static System.Collections.Generic.IEnumerator<float> WiggleTransform(Transform transform,
      IPromise wigglePromise, float intensity = 3) {
      var timer = 0f;

      // Only z is rewritten below, so the starting x and y angles are kept throughout.
      var localRotation = transform.localRotation.eulerAngles;

      var startLocalRotation = transform.localRotation.eulerAngles;

      while (wigglePromise.State == PromiseState.Pending) {
        timer += Time.deltaTime;

        // PingPong bounces between 0 and 1, so z swings between +5 and -5 degrees. Example: timer
        // 0 gives PingPong(0.5) = 0.5 and z = 0; timer × intensity = 0.5 gives PingPong(1) = 1 and
        // z = -5. A full swing takes 2 / intensity seconds.
        localRotation.z = (0.5f - Mathf.PingPong(timer * intensity + 0.5f, 1)) * 2 * 5;

        // The object may be destroyed mid-wobble; Unity's null check covers destroyed objects, so
        // the loop keeps running without touching it.
        if (transform != null) {
          transform.localRotation = Quaternion.Euler(localRotation);
        }

        yield return 0;
      }

      if (transform != null) {
        // Eases back to the original angles over 0.25 s with a DOTween tween instead of snapping.
        transform.DOLocalRotate(startLocalRotation, 0.25f);
      }
    }
  }
}
