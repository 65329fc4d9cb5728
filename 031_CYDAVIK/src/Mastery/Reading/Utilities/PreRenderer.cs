/*
 * Lets an object run its first frames out of view. PreRender records the object's local position
 * and active state in a restore action keyed by the object, moves the object far away and
 * activates it. After a zero-second wait from the injected wait service, it restores the object.
 * Dispose runs every restore still pending at once. Each restore is removed before it runs, so an
 * object is restored at most once.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Utilities
{
    /// <summary>
    /// Moves each object off screen and active for one wait so its animators run their first
    /// frames unseen, then puts it back in place with its own active state.
    /// </summary>
    public class PreRenderer : IPreRenderer
    {
        /// <summary>
        /// This world position is far from the origin, which keeps the activated object out of
        /// view.
        /// </summary>
        private static readonly Vector3 _offScreenPosition = new Vector3(100000f, 100000f, 0f);

        [Inject] private IWaitPromiseService _waitPromiseService;

        private readonly Dictionary<GameObject, Action> _pendingRestores = new Dictionary<GameObject, Action>();

        public IPromise PreRender(MonoBehaviour gameObjectToPreRender)
        {
            return PreRender(gameObjectToPreRender.gameObject);
        }

        public IPromise PreRender(GameObject gameObjectToPreRender)
        {
            Transform target = gameObjectToPreRender.transform;
            Vector3 position = target.localPosition;
            bool wasActive = gameObjectToPreRender.activeSelf;
            _pendingRestores[gameObjectToPreRender] = () =>
            {
                // The object may be destroyed during the wait, and Unity's overloaded == reports
                // destroyed objects as null.
                if (gameObjectToPreRender == null)
                {
                    return;
                }
                // The saved localPosition is restored, not the world position that was
                // overwritten, so the object returns to the same spot relative to its parent.
                target.localPosition = position;
                gameObjectToPreRender.SetActive(wasActive);
            };

            target.position = _offScreenPosition;
            gameObjectToPreRender.SetActive(true);

            return _waitPromiseService.Run(0f).Then(() => Restore(gameObjectToPreRender));
        }

        public void Dispose()
        {
            // The keys are copied first because Restore removes entries while the loop runs.
            foreach (var gameObject in new List<GameObject>(_pendingRestores.Keys))
            {
                Restore(gameObject);
            }
        }

        private void Restore(GameObject gameObject)
        {
            if (_pendingRestores.TryGetValue(gameObject, out Action restore))
            {
                // Removing the entry first means the wait's Then and Dispose can't both run the
                // same restore.
                _pendingRestores.Remove(gameObject);
                restore();
            }
        }
    }
}
