/*
 * Adapts the carousel snap base for horizontal paging. Start fixes the scroll axis and the
 * left-middle child anchor before base setup runs. DistributePages lays the pages side by side at
 * a fixed spacing. The drag handlers move the container directly, with damping, and choose a page
 * move when the drag ends. Page changes are DOTween local X tweens. SwipeNavigationAttempted
 * reports the direction of each qualifying swipe, even when fast swipe is off.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CYDAVIK.TemplatesBookPlayer.Widgets.Navigation.Carousel
{
    [AddComponentMenu("Layout/Extensions/Carousel Scroll Snap Horizontal")]
    public class CarouselScrollSnapHorizontal : UnityEngine.UI.Extensions.CarouselScrollSnap
    {
        /// <summary>
        /// Spacing between page origins. It hides the base class's ChildSize, and DistributePages
        /// copies it into that member.
        /// </summary>
        public readonly float ChildSize = 1816;
        /// <summary>
        /// Invoked from OnEndDrag; true means a forward swipe.
        /// </summary>
        public Action<bool> SwipeNavigationAttempted;

        protected override float ScrollVelocity => ScrollRect.velocity.x;

        protected override void Start()
        {
            // Set before base.Start so the base setup already sees horizontal settings.
            IsVertical = false;
            ScrollRect.horizontal = true;
            ScrollRect.vertical = false;
            ChildAnchorPoint = new Vector2(0, 0.5f);
            base.Start();
        }
        
        protected override Tween GetScrollTween()
        {
            // Tweens to LerpTarget.x over transitionSpeed seconds; the true argument snaps
            // positions to whole numbers.
            return ScreenContainer.DOLocalMoveX(LerpTarget.x, transitionSpeed, true);
        }
        protected override void DistributePages()
        {
            Screens = ScreenContainer.childCount;

            ScrollRect.horizontalNormalizedPosition = 0;

            float width = 0;

            float x = 0;

            base.ChildSize = ChildSize;
           
           
            for (int i = 0; i < ScreenContainer.transform.childCount; i++)
            {
                RectTransform child = ScreenContainer.transform.GetChild(i).gameObject.GetComponent<RectTransform>();
                // Page i sits at i * 1816, truncated to int, so pages 0, 1 and 2 are at 0, 1816
                // and 3632.
                x = (int)(i*ChildSize);
                child.sizeDelta = new Vector2(PanelDimensions.width, PanelDimensions.height);
                child.anchoredPosition = new Vector2(x, 0);
                child.anchorMax = child.pivot = child.anchorMin = ChildAnchorPoint;
            }
            
            // x still holds the last page's position, so with four pages the container's right
            // offset becomes 5448. With no children it stays 0.
            width = x;
            ScreenContainer.offsetMax = new Vector2(width, 0.0f);
        }

        protected override void SetNormalizedPosition(float newValue = 0)
        {
            ScrollRect.horizontalNormalizedPosition = newValue;
        }

        protected override void SetScrollContainerPosition()
        {
            ScrollStartPosition = ScreenContainer.localPosition.x;
            // The normalized position is page / (pages − 1); for example, page 2 of 5 gives 0.5.
            SetNormalizedPosition((float)CurrentPage / (Screens - 1));
            OnCurrentScreenChange(CurrentPage);
        }

		public override void OnDrag(PointerEventData eventData)
		{
			Lerp = false;
			float difference = PrevLocalPosition.x - LerpTarget.x;

            // Drag damping: the gap to LerpTarget, capped at a quarter page (454 units), becomes a
            // 0..1 fraction. Each delta is scaled by 0.75 and by 1 − OutCubic(fraction), so the
            // further the page is dragged from its target, the less it moves.
            float cleanZone = ChildSize * .25f;
            
			float outOfZone = Mathf.Clamp(Mathf.Abs(difference), 0, cleanZone) / cleanZone;
            outOfZone = 1 - OutCubic(outOfZone);
            var rawOffset = eventData.delta * .75f;
            var offset = rawOffset * outOfZone;
            // Vertical motion is dropped. A leftward or zero delta counts as forward, toward the
            // next page.
            offset.y = 0;
            _isScrollingForward = offset.x <= 0;
            OnDirectionChangedAction?.Invoke(_isScrollingForward);
			// Each drag event builds on PrevLocalPosition, not on the pointer's total travel.
			ScreenContainer.localPosition = PrevLocalPosition + offset;
			PrevLocalPosition = ScreenContainer.localPosition;
             OnScrollPositionUpdate?.Invoke();
		}

        public override void OnEndDrag(PointerEventData eventData)
        {
            PointerDown = false;
	        float dragDistance = Vector3.Distance(StartPosition, ScreenContainer.localPosition);
            // A drag counts as a swipe only if it is at least FastSwipeThreshold and less than one
            // panel width. Outside that range, this handler does nothing more.
            if (dragDistance < PanelDimensions.width && dragDistance >= FastSwipeThreshold)
            {
                if (UseFastSwipe)
                {
	                //Stop all motion
                    ScrollRect.velocity = Vector3.zero;
                    // The direction comes from the last drag event, not from the overall drag.
                    if (_isScrollingForward)
                    {
                        NextScreen();
                    }
                    else
                    {
                        PreviousScreen();
                    }
                }

                // Fires for every qualifying swipe, even when UseFastSwipe is false and no page
                // change is made here.
                SwipeNavigationAttempted?.Invoke(_isScrollingForward);
            }
        }
	}
}
