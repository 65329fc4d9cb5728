/*
 * Moves, scales and hides an on-screen pointer so it points at world positions. World points go
 * through the canvas's world camera to screen points, then into local rectangle space, before
 * DOTween moves the pointer. Moves and punches are tweens on the pointer. Transform following is a
 * coroutine tagged "HelpingHandFollow". Show and the hover calls stop earlier work before starting
 * new work.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.SlimeTime.Blurts;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SlimeTime.HelpingHand {

    internal class HelpingHandView : View<IHelpingHandModel>, IHelpingHandView {

        [Inject]
        private IGameCoroutineService GameCoroutineService { get; set; }

        [InjectReference]
        private GameObject _gameObject;
        private HelpingHandViewData _data;
        private Camera _gameCamera;

        private RectTransform _pointerRectTransform;
        private Tween _scaleTween;
        private Tween _growTween;
        private Vector3 _punchScale;

        /// <summary>
        /// Must run after injection and after the model is attached, because Show(false) uses the
        /// coroutine service and the pointer found here. The punch vector is a quarter of unit
        /// scale on x and y, with z set through WithZ(1f).
        /// </summary>
        public override void OnReady() {
            base.OnReady();
            _data = Model.ViewData;
            var canvas = _gameObject.transform.GetComponent<Canvas>();
            _gameCamera = canvas.worldCamera;
            _pointerRectTransform = _gameObject.transform.GetComponentInChild<RectTransform>(_data.PointerViewPath, true);
            Show(false);
            _punchScale = (Vector3.one * .25f).WithZ(1f);
            _pointerRectTransform.localScale = Vector3.one;
        }

        /// <summary>
        /// Stops the follow coroutine and all pointer tweens, and resets scale to one, before
        /// toggling the object. This keeps a hidden hand from carrying on its animations.
        /// </summary>
        public void Show(bool toShow) {
            GameCoroutineService.KillAll("HelpingHandFollow");
            KillPunchAndGrow();
            if (toShow) {
                _gameObject.SetActive(true);
            }
            else{
                _gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Jumps by the local offset of fromPosition, then tweens by the local offset of toPosition
        /// over 1.5 seconds. Both offsets are measured in the pointer's own rectangle, so each is
        /// relative to where the pointer sits at that moment. With follow, each finished pass calls
        /// Drag again from transformToFollow's current position. Without follow, the single tween
        /// loops forever.
        /// </summary>
        public void Drag(Vector3 fromPosition, Vector3 toPosition, bool follow = false, Transform transformToFollow = null) {
            Vector3 fromScreenPoint = _gameCamera.WorldToScreenPoint(fromPosition);
            bool fromValidToLocal = RectTransformUtility.ScreenPointToLocalPointInRectangle(_pointerRectTransform, fromScreenPoint, _gameCamera, out var fromLocal);
            _pointerRectTransform.localPosition += (Vector3)fromLocal;

            Vector3 toScreenPoint = _gameCamera.WorldToScreenPoint(toPosition);
            bool validToLocal = RectTransformUtility.ScreenPointToLocalPointInRectangle(_pointerRectTransform, toScreenPoint, _gameCamera, out var toLocal);
            if (follow) {
                _pointerRectTransform.DOLocalMove(_pointerRectTransform.localPosition + (Vector3)toLocal, 1.5f).SetLoops(1).OnComplete(() => Drag(transformToFollow.position, toPosition, true, transformToFollow));
            }
            else {
                _pointerRectTransform.DOLocalMove(_pointerRectTransform.localPosition + (Vector3)toLocal, 1.5f).SetLoops(-1);
            }
        }

        /// <summary>
        /// Works like Drag, but each pass starts from the blurt's CenterPosition. Each completed
        /// pass re-enters this method, so the gesture repeats and re-reads the blurt's position
        /// every cycle.
        /// </summary>
        public void DragFromBlurt(IBlurtController blurt, Vector3 toPosition) {
            Vector3 fromScreenPoint = _gameCamera.WorldToScreenPoint(blurt.CenterPosition);
            bool fromValidToLocal = RectTransformUtility.ScreenPointToLocalPointInRectangle(_pointerRectTransform, fromScreenPoint, _gameCamera, out var fromLocal);
            _pointerRectTransform.localPosition += (Vector3)fromLocal;

            Vector3 toScreenPoint = _gameCamera.WorldToScreenPoint(toPosition);
            bool validToLocal = RectTransformUtility.ScreenPointToLocalPointInRectangle(_pointerRectTransform, toScreenPoint, _gameCamera, out var toLocal);

            _pointerRectTransform.DOLocalMove(_pointerRectTransform.localPosition + (Vector3)toLocal, 1.5f).SetLoops(1).OnComplete(() => DragFromBlurt(blurt, toPosition));
        }

        /// <summary>
        /// Pops the pointer in by activating it and scaling from 0 to 1 over 0.25 s. Or it shrinks
        /// the pointer over 0.25 s and deactivates it after the wait. KillPunchAndGrow stops
        /// coroutines tagged "GrowHand".
        /// </summary>
        private IEnumerator<float> GrowHand(bool on) {
            if (on) {
                _pointerRectTransform.DOKill();
                _pointerRectTransform.localScale = Vector3.zero;
                _gameObject.SetActive(true);

                _pointerRectTransform.DOScale(1f, .25f);
            }
            else {
                _pointerRectTransform.DOKill();
                _pointerRectTransform.localScale = Vector3.one;
                _pointerRectTransform.DOScale(0f, .25f);
                yield return GameCoroutineService.WaitForSeconds(.25f);
                _gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// A loop count of -1 repeats the punch until it is killed. The point's offset in the
        /// pointer's own space is added once, so the pointer is placed over the point without
        /// tracking it.
        /// </summary>
        public void HoverWorldPoint(Vector3 worldPoint, bool punch) {
            GameCoroutineService.KillAll("HelpingHandFollow");
            KillPunchAndGrow();
            if (punch) PunchScale(true, -1);
            else PunchScale(false, 0);
            Vector3 screenPoint = _gameCamera.WorldToScreenPoint(worldPoint);
            _ = RectTransformUtility.ScreenPointToLocalPointInRectangle(
                _pointerRectTransform,
                screenPoint,
                _gameCamera,
                out var toLocal
            );
            _pointerRectTransform.localPosition += (Vector3)toLocal;
        }

        /// <summary>
        /// The earlier follower is killed first, so only one coroutine under this tag runs at a
        /// time.
        /// </summary>
        public void HoverWorldTransform(Transform worldTransform, bool punch, bool follow) {
            GameCoroutineService.KillAll("HelpingHandFollow");
            GameCoroutineService.Run(HowerWorldTransformCoRoutine(worldTransform, punch, follow), "HelpingHandFollow");
        }

        private IEnumerator<float> HowerWorldTransformCoRoutine(Transform worldTransform, bool punch, bool follow) {
            KillPunchAndGrow();
            if (punch) PunchScale(true, -1);
            else PunchScale(false, 0);
            while (true) {
                if (worldTransform == null) yield break;
                Vector3 screenPoint = _gameCamera.WorldToScreenPoint(worldTransform.position);
                _ = RectTransformUtility.ScreenPointToLocalPointInRectangle(
                    (RectTransform)_pointerRectTransform.parent,
                    screenPoint,
                    _gameCamera,
                    out var localPoint
                );
                // The point is taken in the parent's space, so it is assigned as the position.
                _pointerRectTransform.localPosition = localPoint;
                // Without follow, the pointer is placed once. With follow, it is placed again
                // after every yield until the target becomes null.
                if (!follow) break;
                yield return 0f;
            }
        }

        /// <summary>
        /// DOKill removes every tween on the pointer, including Drag loops. Scale goes back to one
        /// so the next punch or grow starts from unit size.
        /// </summary>
        public void KillPunchAndGrow() {
            _scaleTween?.Kill(false);
            GameCoroutineService.KillAll("GrowHand");
            _pointerRectTransform.DOKill();
            _pointerRectTransform.localScale = Vector3.one;
        }

        /// <summary>
        /// Scale is reset before each punch so that a punch killed mid-swing leaves no offset.
        /// DOPunchScale runs for 1 second with vibrato 0 and elasticity 0.
        /// </summary>
        public void PunchScale(bool toPunch, int loops) {
            _scaleTween?.Kill(false);
            if (!toPunch) {
                _pointerRectTransform.localScale = Vector3.one;
                return;
            }
            _pointerRectTransform.localScale = Vector3.one;
            _scaleTween = _pointerRectTransform.DOPunchScale(_punchScale, 1f, 0, 0f).SetLoops(loops);
        }

    }

}
