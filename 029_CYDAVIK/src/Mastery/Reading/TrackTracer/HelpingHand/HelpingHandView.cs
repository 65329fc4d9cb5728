/*
 * Drives an on-screen pointer hand on a canvas: it places the hand over world positions, drags it
 * between two world points and pulses its scale. OnReady must run first, because it caches the
 * view data, camera and pointer RectTransform that every other method uses. Each placement turns a
 * world point into a screen point, then into the pointer's own local space, and adds the result to
 * the pointer's local position. Show and the hover methods first stop the follow coroutine and the
 * scale tweens so that motions do not overlap.
 */
using CYDAVIK.CoroutineServices.V1.External;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.TrackTracer.HelpingHand
{
    /// <summary>
    /// universal class for "punching" a point and dragging from a start position to a destination....
    /// </summary>
    internal class HelpingHandView : View<IHelpingHandModel>, IHelpingHandView
    {
        [InjectReference]
        private GameObject _gameObject;
        private HelpingHandViewData _data;
        private Camera _gameCamera;
        private RectTransform _pointerRectTransform;
        private bool _isHoveringWorldTransform;
        private Tween _scaleTween;
        private Tween _growTween;
        private Vector3 _punchScale;

        public override void OnReady()
        {
            base.OnReady();
            _data = Model.ViewData;
            //set fields:
            var transform = _gameObject.transform;
            var canvas = transform.GetComponent<Canvas>();
            // All screen and local conversions below use this camera, so the canvas needs a world
            // camera assigned.
            _gameCamera = canvas.worldCamera;
            _pointerRectTransform = transform.GetComponentInChild<RectTransform>(_data.PointerViewPath, true);
            //reset:
            Show(false);
            // This gives a punch of 0.25 on x and y, with z set through WithZ(1f).
            _punchScale = (Vector3.one * 0.25f).WithZ(1f);
            _pointerRectTransform.localScale = Vector3.one;
        }

        //PUBLIC----------------
        public void Show(bool toShow)
        {
            // Stops the coroutine that HoverWorldTransform runs under this tag, so a tracking
            // pointer does not keep moving after being shown or hidden.
            Timing.KillCoroutines("HelpingHandFollow");
            KillPunchAndGrow();
            if (toShow)
            {
                _gameObject.SetActive(true);
            }
            else
            {
                _gameObject.SetActive(false);
            }
        }

        public void Drag(Vector3 fromPosition, Vector3 toPosition, bool follow = false, Transform transformToFollow = null)
        {
            var fromPositionScreen = _gameCamera.WorldToScreenPoint(fromPosition);
            Vector2 fromPositionScreenLocal;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_pointerRectTransform, fromPositionScreen, _gameCamera, out fromPositionScreenLocal);
            // Adding the local offset moves the pointer onto fromPosition before the drag begins.
            _pointerRectTransform.localPosition += (Vector3)fromPositionScreenLocal;
            //---
            var toPositionScreen = _gameCamera.WorldToScreenPoint(toPosition);
            Vector2 toPositionScreenLocal;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_pointerRectTransform, toPositionScreen, _gameCamera, out toPositionScreenLocal);

            // The target offset is fixed when the tween is created, from where the pointer sits
            // now.
            if (follow)
            {
                // In follow mode each 1.5 s move plays once, then Drag calls itself from
                // transformToFollow's current position, so the start point tracks a moving object.
                // transformToFollow must not be null in this mode. Only DOKill on the pointer ends
                // the chain, as in KillPunchAndGrow; the coroutine tag does not stop it.
                _pointerRectTransform.DOLocalMove(_pointerRectTransform.localPosition + (Vector3)toPositionScreenLocal, 1.5f).SetLoops(1)
                .OnComplete(() => Drag(transformToFollow.position, toPosition, true, transformToFollow));
            }
            else
            {
                // SetLoops(-1) replays the same 1.5 s move with no end until the tween is killed.
                _pointerRectTransform.DOLocalMove(_pointerRectTransform.localPosition + (Vector3)toPositionScreenLocal, 1.5f).SetLoops(-1);
            }
        }



        /// <summary>
        /// DOKill first stops any tween on the pointer so two scale tweens do not compete. When
        /// hiding, the object is deactivated only after waiting the 0.25 s the shrink takes.
        /// </summary>
        private IEnumerator<float> GrowHand(bool on)
        {
            if (on)
            {
                _pointerRectTransform.DOKill();
                _pointerRectTransform.localScale = Vector3.zero;
                _gameObject.SetActive(true);
                _pointerRectTransform.DOScale(1f, 0.25f);
            }
            else
            {
                _pointerRectTransform.DOKill();
                _pointerRectTransform.localScale = Vector3.one;
                _pointerRectTransform.DOScale(0f, 0.25f);
                yield return Timing.WaitForSeconds(0.25f);
                _gameObject.SetActive(false);
            }
        }

        public void HoverWorldPoint(Vector3 worldPoint, bool punch)
        {
            Timing.KillCoroutines("HelpingHandFollow");
            KillPunchAndGrow();
            // A punch loops forever (-1); without a punch, the scale is only reset to 1.
            if (punch)
                PunchScale(toPunch: true, loops: -1);
            else
                PunchScale(toPunch: false, loops: 0);
            //offset to world position:
            var toPositionScreen = _gameCamera.WorldToScreenPoint(worldPoint);
            Vector2 toPositionScreenLocal;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_pointerRectTransform, toPositionScreen, _gameCamera, out toPositionScreenLocal);
            // The pointer is placed once here and does not track later movement of the point.
            _pointerRectTransform.localPosition += (Vector3)toPositionScreenLocal;
        }

        public void HoverWorldTransform(Transform worldTransform, bool punch, bool follow)
        {
            Timing.KillCoroutines("HelpingHandFollow");
            // Killing the tag first keeps an earlier follow loop from running alongside the new
            // one.
            Timing.RunCoroutine(HowerWorldTransformCoRoutine(worldTransform, punch, follow), "HelpingHandFollow");
        }

        private IEnumerator<float> HowerWorldTransformCoRoutine(Transform worldTransform, bool punch, bool follow)
        {
            KillPunchAndGrow();
            if (punch)
                PunchScale(toPunch: true, loops: -1);
            else
                PunchScale(toPunch: false, loops: 0);

            // When follow is false, the loop places the pointer once and exits. When follow is
            // true, it places the pointer again after each yield until the tag is killed by
            // StopHover, Show or another hover call.
            while (true)
            {
                //offset to world position:
                var toPositionScreen = _gameCamera.WorldToScreenPoint(worldTransform.position);
                Vector2 toPositionScreenLocal;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(_pointerRectTransform, toPositionScreen, _gameCamera, out toPositionScreenLocal);
                // As in HoverWorldPoint, the local point is an offset from the pointer, so it is added.
                _pointerRectTransform.localPosition += (Vector3)toPositionScreenLocal;
                if (!follow)
                    break;
                yield return 0f;
            }
        }


        public void StopHover()
        {
            _isHoveringWorldTransform = false;
            // Only tracking stops: the pointer stays where it is, stays visible, and any punch
            // tween keeps running.
            Timing.KillCoroutines("HelpingHandFollow");
        }

        //HELPER functions

        public void KillPunchAndGrow()
        {
            // _scaleTween stays null until PunchScale first assigns it.
            if (_scaleTween != null)
                _scaleTween.Kill(false);
            Timing.KillCoroutines("GrowHand");
            // DOKill also stops Drag moves on the pointer; the scale is then reset so a
            // half-played punch does not leave the pointer off-size.
            _pointerRectTransform.DOKill();
            _pointerRectTransform.localScale = Vector3.one;
        }

        public void PunchScale(bool toPunch, int loops)
        {
            if (_scaleTween != null)
                _scaleTween.Kill(false);
            if (toPunch)
            {
                _pointerRectTransform.localScale = Vector3.one;
                // Punches by _punchScale over 1 s with vibrato 0 and elasticity 0; loops of -1
                // repeat it without end.
                _scaleTween = _pointerRectTransform.DOPunchScale(_punchScale, 1f, 0, 0f).SetLoops(loops);
            }
            else
            {
                _pointerRectTransform.localScale = Vector3.one;
            }
        }
    }
}
