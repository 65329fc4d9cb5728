/*
 * Places and animates an on-screen pointer hand inside a Canvas, turning world positions into the
 * pointer's local UI space through the canvas camera. OnReady caches the camera and the pointer
 * RectTransform found at the configured path, then hides the object, and the other methods use
 * these without checks. Hover methods place the pointer once or, when following, again on every
 * frame in a coroutine tagged "HelpingHandFollow". Drag methods repeat a 1.5 second DOTween local
 * move between two points. Show, the hover calls and KillPunchAndGrow stop earlier follow and
 * scale animations before acting.
 */
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.WordBird.WordTile;
using UnityEngine;
using UnityEngine.UI;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using DG.Tweening;


namespace CYDAVIK.Mastery.Reading.WordBird.HelpingHand
{
    internal class HelpingHandView : View<IHelpingHandModel>, IHelpingHandView
    {
        [InjectReference]
        private GameObject _gameObject;

        [Inject]
        private IGameCoroutineService GameCoroutineService { get; set; }

        private HelpingHandViewData _data;
        private Camera _gameCamera;
        private RectTransform _pointerRectTransform;
        /// <summary>
        /// Handle to the punch-scale tween, so PunchScale and KillPunchAndGrow can stop it; it
        /// stays null until the first punch.
        /// </summary>
        private Tween _scaleTween;
        private Tween _growTween;
        private Vector3 _punchScale;

        public override void OnReady()
        {
            base.OnReady();
            _data = Model.ViewData;
            var transform = _gameObject.transform;
            Canvas canvas = transform.GetComponent<Canvas>();
            _gameCamera = canvas.worldCamera;
            // The pointer is found by the configured PointerViewPath, and later methods
            // dereference it without checks.
            _pointerRectTransform = transform.GetComponentInChild<RectTransform>(_data.PointerViewPath, true);
            // Show(false) runs KillPunchAndGrow, which uses the pointer, so this call must come
            // after the lookup.
            Show(false);
            // Punch strength: x and y grow by a quarter of unit scale and z is then set to 1,
            // giving (0.25, 0.25, 1).
            _punchScale = Vector3.one * 0.25f;
            _punchScale = _punchScale.WithZ(1);
            _pointerRectTransform.localScale = Vector3.one;
        }

        public void Show(bool toShow)
        {
            KillPunchAndGrow();
            GameCoroutineService.KillAll("HelpingHandFollow");
            if (toShow)
                _gameObject.SetActive(true);
            else
                _gameObject.SetActive(false);
        }

        public void Drag(Vector3 fromPosition, Vector3 toPosition, bool follow = false, Transform transformToFollow = null)
        {
            // Each point is measured in the pointer's own rectangle, so it is an offset from where
            // the pointer sits now, and adding it to localPosition moves the pointer there.
            var fromPos = _gameCamera.WorldToScreenPoint(fromPosition);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_pointerRectTransform, fromPos, _gameCamera, out var fromLocalPoint);
            _pointerRectTransform.localPosition += (Vector3)fromLocalPoint;
            var toPos = _gameCamera.WorldToScreenPoint(toPosition);
            // The target is measured only after the pointer has jumped to the start, so start plus
            // this offset lands on toPosition.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_pointerRectTransform, toPos, _gameCamera, out var toLocalPoint);
            if (follow)
            {
                // With follow, the move plays once and on completion restarts from
                // transformToFollow's current position, so each 1.5 s cycle begins wherever that
                // transform has moved; transformToFollow must be non-null here.
                _pointerRectTransform.DOLocalMove(_pointerRectTransform.localPosition + (Vector3)toLocalPoint, 1.5f).SetLoops(1).OnComplete(() => Drag(transformToFollow.position, toPosition, true, transformToFollow));
            }
            else
            {
                // Without follow, SetLoops(-1) repeats the same move forever, using DOTween's
                // default restart looping.
                _pointerRectTransform.DOLocalMove(_pointerRectTransform.localPosition + (Vector3)toLocalPoint, 1.5f).SetLoops(-1);
            }
        }
        

        public void DragFromTile(WordBirdTile tile, Vector3 toPosition)
        {
            // Uses the same start-and-offset conversion as Drag, starting from the tile's
            // CenterPosition.
            var fromPos = _gameCamera.WorldToScreenPoint(tile.CenterPosition);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_pointerRectTransform, fromPos, _gameCamera, out var fromLocalPoint);
            _pointerRectTransform.localPosition += (Vector3)fromLocalPoint;
            var toPos = _gameCamera.WorldToScreenPoint(toPosition);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_pointerRectTransform, toPos, _gameCamera, out var toLocalPoint);
            // The completion callback calls DragFromTile again, so the tile's position is read
            // afresh on each cycle. The chain ends only when the tween is killed, for example by
            // the DOKill in KillPunchAndGrow.
            _pointerRectTransform.DOLocalMove(_pointerRectTransform.localPosition + (Vector3)toLocalPoint, 1.5f).SetLoops(1).OnComplete(() => DragFromTile(tile, toPosition));
        }
        

        private IEnumerator<float> GrowHand(bool on)
        {
            if (on)
            {
                _pointerRectTransform.DOKill();
                _pointerRectTransform.localScale = Vector3.zero;
                _gameObject.SetActive(true);
                _pointerRectTransform.DOScale(1f, .25f);
            }
            else
            {
                _pointerRectTransform.DOKill();
                _pointerRectTransform.localScale = Vector3.one;
                _pointerRectTransform.DOScale(0f, .25f);
                yield return GameCoroutineService.WaitForSeconds(0.25f);
                _gameObject.SetActive(false);
            }
        }


        public void HoverWorldPoint(Vector3 worldPoint, bool punch)
        {
            GameCoroutineService.KillAll("HelpingHandFollow");
            KillPunchAndGrow();
            // Punch starts an endless punch loop (loops -1); otherwise PunchScale only resets the
            // scale to one.
            if (punch)
            {
                PunchScale(true, -1);
            } else
                PunchScale(false, 0);
            

            // The pointer is moved by the target's offset in its own rectangle, which places it on
            // the point once; nothing tracks the point after this.
            var screenPoint = _gameCamera.WorldToScreenPoint(worldPoint);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_pointerRectTransform, screenPoint, _gameCamera, out var localPoint);
            _pointerRectTransform.localPosition += (Vector3)localPoint;
        }

        public void HoverWorldTransform(Transform worldTransform, bool punch, bool follow)
        {
             GameCoroutineService.KillAll("HelpingHandFollow");
             // The coroutine runs under the HelpingHandFollow tag so a later Show or hover call
             // can cancel it.
             GameCoroutineService.Run(HowerWorldTransformCoRoutine(worldTransform, punch, follow), "HelpingHandFollow");
        }

        private IEnumerator<float> HowerWorldTransformCoRoutine(Transform worldTransform, bool punch, bool follow)
        {
            KillPunchAndGrow();
            if (punch)
            {
                PunchScale(true, -1);
            } else
                PunchScale(false, 0);


            while (true)
            {
                var screenPoint = _gameCamera.WorldToScreenPoint(worldTransform.position);
                // Unlike the other methods, this converts into the parent's rectangle and assigns
                // the result directly, giving an absolute local position; the parent has to be a
                // RectTransform.
                RectTransformUtility.ScreenPointToLocalPointInRectangle(_pointerRectTransform.parent as RectTransform, screenPoint, _gameCamera, out var localPoint);
                 _pointerRectTransform.localPosition = (Vector3) localPoint;

                 // Without follow the loop places the pointer once and ends; with follow it yields
                 // and repeats until the tagged coroutine is killed.
                 if (!follow)
                     break;
                 yield return 0;
            }
        }

        public void KillPunchAndGrow()
        {
            // Stops the punch tween, any GrowHand-tagged coroutine and every DOTween tween on the
            // pointer, drag moves included, then restores unit scale.
            if (_scaleTween != null)
                _scaleTween.Kill();
            GameCoroutineService.KillAll("GrowHand");
            _pointerRectTransform.DOKill();
            _pointerRectTransform.localScale = Vector3.one;
        }

        public void PunchScale(bool toPunch, int loops)
        {
            if (_scaleTween != null)
                _scaleTween.Kill();
            if (toPunch)
            {
                // Scale goes back to one before the punch, so each punch starts from normal size.
                _pointerRectTransform.localScale = Vector3.one;
                // The punch lasts 1 s with vibrato and elasticity of 0; loops of -1 repeats it
                // forever, and the handle is kept so it can be killed later.
                _scaleTween =  _pointerRectTransform.DOPunchScale(_punchScale, 1f, 0, 0).SetLoops(loops);
            } else
                _pointerRectTransform.localScale = Vector3.one;
        }
        
    }
}
