/*
 * Drives an on-screen pointer on a canvas that points at world positions. Each world point is
 * projected through the canvas camera into the pointer's own rectangle, and the pointer is moved
 * by that offset. Single placements, a per-frame follow coroutine tagged "HelpingHandFollow", and
 * looping drag and punch tweens all act on the one pointer RectTransform. For that reason most
 * entry points stop the follow coroutine and the tweens before starting new motion. OnReady must
 * run before any other call, since it finds the camera and the pointer.
 */
using System.Collections.Generic;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Utilities;
using DG.Tweening;
using UnityEngine;
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;

namespace CYDAVIK.Mastery.Reading.ReadingWithNano.HelpingHand
{
    internal class HelpingHandView : View<IHelpingHandModel>, IHelpingHandView
    {
        /// <summary>
        /// The owning object must carry the Canvas whose worldCamera is used for every projection;
        /// activating or deactivating it is how the hand is shown or hidden.
        /// </summary>
        [InjectReference] GameObject _gameObject;
        
        [Inject] private IGameCoroutineService _coroutineService;
        private HelpingHandViewData _data;
        private Camera _gameCamera;
        private RectTransform _pointerRectTransform;
        /// <summary>
        /// Kept so the next PunchScale or KillPunchAndGrow can kill the running punch before
        /// another starts.
        /// </summary>
        private Tween _scaleTween;
        private Vector3 _punchScale;

        public override void OnReady()
        {
            base.OnReady();
            _data = Model.ViewData;

            var ourTransform = _gameObject.transform;
            var ourCanvas = ourTransform.GetComponent<Canvas>();
            _gameCamera = ourCanvas.worldCamera;
            _pointerRectTransform =
                ourTransform.GetComponentInChild<RectTransform>(_data.PointerViewPath, true);

            // This runs after the pointer lookup because Show calls KillPunchAndGrow, which
            // touches _pointerRectTransform; the hand starts hidden.
            Show(false);
            // Gives the punch amount (0.25, 0.25, 1) that PunchScale uses.
            _punchScale = (Vector3.one * 0.25f).WithZ(1);

            _pointerRectTransform.localScale = Vector3.one;
        }

        public void Show(bool toShow)
        {
            // Both showing and hiding first stop any follow coroutine and reset tweens and scale,
            // so the hand appears at rest.
            _coroutineService.KillAll("HelpingHandFollow");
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
            // The point is measured inside the pointer's own rectangle, which makes it an offset
            // from the pointer; adding it moves the pointer onto fromPosition.
            Vector3 screenPoint = _gameCamera.WorldToScreenPoint(fromPosition);
            Vector2 localPos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_pointerRectTransform, screenPoint, _gameCamera, out localPos);
            _pointerRectTransform.localPosition = _pointerRectTransform.localPosition + (Vector3)localPos;
            // toPosition is projected after that move, so localPos2 is the offset from
            // fromPosition to toPosition.
            screenPoint = _gameCamera.WorldToScreenPoint(toPosition);
            Vector2 localPos2;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_pointerRectTransform, screenPoint, _gameCamera,
                out localPos2);

            // With follow, a single 2.5 s move plays, and on completion Drag runs again from
            // transformToFollow's current position, so the drag keeps repeating from wherever that
            // transform is; transformToFollow must be non-null in this case.
            if (follow)
            {
                _pointerRectTransform.DOLocalMove(_pointerRectTransform.localPosition + (Vector3)localPos2, 2.5f).SetLoops(1)
                    .OnComplete(() => Drag(transformToFollow.position, toPosition, true, transformToFollow));
            }
            else
            {
                // Without follow, SetLoops(-1) repeats the same 2.5 s move until a DOKill on the
                // pointer stops it, such as the one in KillPunchAndGrow.
                _pointerRectTransform.DOLocalMove(_pointerRectTransform.localPosition + (Vector3)localPos2, 2.5f).SetLoops(-1);
            }
        }

        private IEnumerator<float>
            GrowHand(bool on) //we don't need to add argument for grow speed until we may want to grow it faster in future
        {
            // Growing sets the scale to zero and activates the object before tweening to 1 over
            // 0.45 s. Shrinking waits the same 0.45 s, so the object is deactivated only once the
            // tween has ended.
            if (on)
            {
                _pointerRectTransform.DOKill();
                _pointerRectTransform.localScale = Vector3.zero;
                _gameObject.SetActive(true);
                _pointerRectTransform.DOScale(1, 0.45f);
            }
            else
            {
                _pointerRectTransform.DOKill();
                _pointerRectTransform.localScale = Vector3.one;
                _pointerRectTransform.DOScale(0, 0.45f);
                
                yield return _coroutineService.WaitForSeconds(0.45f);
                
                _gameObject.SetActive(false);
            }
        }

        public void HoverWorldPoint(Vector3 worldPoint, bool punch)
        {
            _coroutineService.KillAll("HelpingHandFollow");
            KillPunchAndGrow();

            // A true punch loops forever (-1); false leaves the scale at one with no punch.
            if (punch)
            {
                PunchScale(true, -1);
            }
            else
            {
                PunchScale(false, 0);
            }
            
            Vector3 screenPoint = _gameCamera.WorldToScreenPoint(worldPoint);
            Vector2 localPos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_pointerRectTransform, screenPoint, _gameCamera, out localPos);
            _pointerRectTransform.localPosition = _pointerRectTransform.localPosition + (Vector3) localPos;
        }

        public void HoverWorldTransform(Transform worldTransform, bool punch, bool follow)
        {
            // Killing the tag first keeps at most one follow coroutine running.
            _coroutineService.KillAll("HelpingHandFollow");
            _coroutineService
                .Run(HowerWorldTransformCoRoutine(worldTransform, punch, follow), "HelpingHandFollow");
        }

        private IEnumerator<float> HowerWorldTransformCoRoutine (Transform worldTransform, bool punch, bool follow)
        {
            KillPunchAndGrow();

            if (punch)
            {
                PunchScale(true, -1);
            }
            else
            {
                PunchScale(false, 0);
            }

            // With follow, the pointer is re-placed on the transform every frame (yield return 0)
            // until the tag is killed; without it, one placement is made and the coroutine ends.
            while (true)
            {
                Vector3 screenPoint = _gameCamera.WorldToScreenPoint(worldTransform.position );
                Vector2 localPos;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(_pointerRectTransform, screenPoint,
                    _gameCamera,
                    out localPos);
                // As in HoverWorldPoint, the local point is added to the current position.
                _pointerRectTransform.localPosition = _pointerRectTransform.localPosition + (Vector3)localPos;

                if (!follow)
                {
                    break;
                }
                yield return 0;
            }
        }

        public void StopHover()
        {
            // Only the follow coroutine stops; the pointer stays where it is, and any punch or
            // drag tween keeps running.
            _coroutineService.KillAll("HelpingHandFollow");
        }

        /// <summary>
        /// Stops every source of scale change: the punch tween, GrowHand coroutines and any tween
        /// on the pointer, drag moves included. It then resets the scale to one.
        /// </summary>
        public void KillPunchAndGrow()
        {
            if (_scaleTween != null)
            {
                _scaleTween.Kill();
            }

            _coroutineService.KillAll("GrowHand");
            _pointerRectTransform.DOKill();
            _pointerRectTransform.localScale = Vector3.one;
        }

        public void PunchScale(bool toPunch, int loops)
        {
            if (_scaleTween != null)
            {
                _scaleTween.Kill();
            }
            
            // The earlier punch is killed first, so turning it off or restarting never stacks two
            // punches.
            if (!toPunch)
            {
                _pointerRectTransform.localScale = Vector3.one;
                return;
            }
            
            // The scale is reset so the punch starts from rest; for example, loops -1 repeats the
            // 1.5 s punch forever, while loops 1 plays it once.
            _pointerRectTransform.localScale = Vector3.one;
            _scaleTween = _pointerRectTransform.DOPunchScale(_punchScale, 1.5f).SetLoops(loops);
        }
    }
}
