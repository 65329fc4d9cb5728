/*
 * Drives an on-screen pointer hand on a canvas that points at, drags between or tracks world
 * positions. OnReady caches the canvas camera and the pointer RectTransform, and the other methods
 * use those cached values. Each world point is projected to screen space and then into the
 * pointer's own local space, and the resulting offset is added to its local position. Tracking
 * runs as a coroutine tagged HelpingHandFollow, and movement and scale effects run as DOTween
 * tweens on the pointer. Show and the hover methods kill both before starting anything new, so a
 * stale tracking loop or punch does not keep running.
 */
using System.Collections.Generic;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Unity.Core;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using DG.Tweening;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.HelpingHand
{
   internal class HelpingHandView : View<IHelpingHandModel>, IHelpingHandView
   {
      [Inject] private IGameCoroutineService GameCoroutineService { get; set; }
      
      [InjectReference] private GameObject _gameObject;

      private HelpingHandViewData _data;
      
      private Camera _gameCamera;

      private RectTransform _pointerRectTransform;
      
      private Tween _scaleTween;
      private Tween _growTween;
      private Vector3 _punchScale;
      
      public override void OnReady()
      {
         base.OnReady();

         _data = Model.ViewData;
         
         Transform transform = _gameObject.transform;
         Canvas canvas = transform.GetComponent<Canvas>();
         _gameCamera = canvas.worldCamera;
         _pointerRectTransform = transform.GetComponentInChild<RectTransform>(_data.PointerViewPath, true);
         
         // By default, we would want the hand off
         Show(false);

         // Punch strength reused by every PunchScale call; x and y punch by 0.25.
         _punchScale = (Vector3.one * 0.25f).WithZ(1.0f);
         _pointerRectTransform.localScale = Vector3.one;
      }

      /// <summary>
      /// Work-around to just enable/disable the object to allow for proper interaction between UI and other items
      /// </summary>
      /// <param name="toShow">If visible and interactable</param>
      public void Show(bool toShow)
      {
         // Stops any tracking loop and scale effects first, so a hidden hand is not left animating
         // and a shown hand starts at scale one.
         GameCoroutineService.KillAll("HelpingHandFollow");
         KillPunchAndGrow();
         
         if (toShow)
         {
            _gameObject.SetActive(true);
            return;
         }
         
         _gameObject.SetActive(false);
      }

      public void Drag(Vector3 fromPosition, Vector3 toPosition, bool follow = false, Transform transformToFollow = null)
      {
         // Get the from screen position - offset children
         Vector3 fromScreen = _gameCamera.WorldToScreenPoint(fromPosition);
         // The converted point is relative to the pointer itself, so adding it moves the pointer
         // onto the start position.
         RectTransformUtility.ScreenPointToLocalPointInRectangle(_pointerRectTransform, fromScreen, _gameCamera, out Vector2 startRelative);
         _pointerRectTransform.localPosition += (Vector3)startRelative;
         
         Vector3 toScreen = _gameCamera.WorldToScreenPoint(toPosition);
         // Converted after the pointer has moved to the start, so toRelative is the offset from
         // start to end.
         RectTransformUtility.ScreenPointToLocalPointInRectangle(_pointerRectTransform, toScreen, _gameCamera, out Vector2 toRelative);

         if (follow)
         {
            // Follow mode moves once over 1.5 seconds, then restarts from the followed transform's
            // current position, so the drag start keeps up with a moving target.
            _pointerRectTransform.DOLocalMove(_pointerRectTransform.localPosition + (Vector3)toRelative, 1.5f)
               .SetLoops(1)
               .OnComplete(() =>
               {
                  Drag(transformToFollow.position, toPosition, true, transformToFollow);
               });
         }
         else
         {
            // Without follow, the move repeats forever until a DOKill on the pointer stops it, for
            // example from KillPunchAndGrow.
            _pointerRectTransform.DOLocalMove(_pointerRectTransform.localPosition + (Vector3)toRelative, 1.5f)
               .SetLoops(-1);
         }
      }

      /// <summary>
      /// Scales the hand in from zero or out to zero over 0.25 seconds. When hiding, it waits for
      /// the shrink before deactivating, so the object is not switched off mid-animation.
      /// </summary>
      private IEnumerator<float> GrowHand(bool on)
      {
         if (on)
         {
            _pointerRectTransform.DOKill();
            _pointerRectTransform.localScale = Vector3.zero;
            _gameObject.SetActive(true);
            _pointerRectTransform.DOScale(1.0f, 0.25f);
         }
         else
         {
            _pointerRectTransform.DOKill();
            _pointerRectTransform.localScale = Vector3.one;
            _pointerRectTransform.DOScale(0.0f, 0.25f);
            yield return GameCoroutineService.WaitForSeconds(0.25f);
            _gameObject.SetActive(false);
         }
      }

      public void HoverWorldPoint(Vector3 worldPoint, bool punch)
      {
         GameCoroutineService.KillAll("HelpingHandFollow");
         KillPunchAndGrow();

         // Punch ?
         if (punch)
         {
            // A loop count of -1 makes the punch repeat indefinitely.
            PunchScale(true, -1);
         }
         else
         {
            PunchScale(false, 0);
         }

         // Get the from screen position - offset children
         Vector3 screenPoint = _gameCamera.WorldToScreenPoint(worldPoint);
         RectTransformUtility.ScreenPointToLocalPointInRectangle(_pointerRectTransform, screenPoint, _gameCamera, out Vector2 point);
         _pointerRectTransform.localPosition += (Vector3)point;
      }

      public void HoverWorldTransform(Transform worldTransform, bool punch, bool follow)
      {
         GameCoroutineService.KillAll("HelpingHandFollow");
         // Killing the tag first means at most one tracking coroutine runs at once.
         GameCoroutineService.Run(HowerWorldTransformCoRoutine(worldTransform, punch, follow), "HelpingHandFollow");
      }

      private IEnumerator<float> HowerWorldTransformCoRoutine(Transform worldTransform, bool punch, bool follow)
      {
         KillPunchAndGrow();
         
         // Punch ?
         if (punch)
         {
            PunchScale(true, -1);
         }
         else
         {
            PunchScale(false, 0);
         }

         // Without follow, the loop places the hand once and ends. With follow, it re-projects on
         // every pass until the HelpingHandFollow tag is killed.
         while (true)
         {
            Vector3 screenPoint = _gameCamera.WorldToScreenPoint(worldTransform.position);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_pointerRectTransform, screenPoint, _gameCamera, out Vector2 point);
            // Added, as in the other hover paths, because the converted point is relative to the pointer.
            _pointerRectTransform.localPosition += (Vector3)point;
            
            if(!follow)
               break;

            yield return 0.0f;
         }
      }
      
      public void StopHover()
      {
      }

      /// <summary>
      /// Stops the looping punch, any GrowHand coroutine and every tween on the pointer, including
      /// Drag's move tweens, then restores scale one.
      /// </summary>
      public void KillPunchAndGrow()
      {
         _scaleTween?.Kill();
         GameCoroutineService.KillAll("GrowHand");
         _pointerRectTransform.DOKill();
         _pointerRectTransform.localScale = Vector3.one;
      }
      
      public void PunchScale(bool toPunch, int loops)
      {
         _scaleTween?.Kill();
         if (!toPunch)
         {
            _pointerRectTransform.localScale = Vector3.one;
            return;
         }
         
         // Reset to scale one before punching, so the punch swings around the normal size rather
         // than a partly punched scale left by the killed tween.
         _pointerRectTransform.localScale = Vector3.one;
         // Each cycle lasts one second. The hover methods pass -1 for endless punching.
         _scaleTween = _pointerRectTransform.DOPunchScale(_punchScale, 1.0f, 0, 0.0f)
            .SetLoops(loops);
      }
   }
}
