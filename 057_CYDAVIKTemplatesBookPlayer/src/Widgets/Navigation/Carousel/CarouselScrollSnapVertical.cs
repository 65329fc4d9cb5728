/*
 * Vertical counterpart of the carousel snap base. Start switches the scroll rect to vertical and
 * anchors children bottom-centre before base setup. DistributePages stacks pages upward at a fixed
 * spacing. The drag handlers move the container by hand, with damping, and settle the direction
 * when the drag ends. Page moves are DOTween local Y tweens, and SwipeNavigationAttempted
 * announces each qualifying swipe whether or not fast swipe changes the page.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CYDAVIK.TemplatesBookPlayer.Widgets.Navigation.Carousel
{
    [AddComponentMenu("Layout/Extensions/Carousel Scroll Snap Vertical")]
    public class CarouselScrollSnapVertical : UnityEngine.UI.Extensions.CarouselScrollSnap
    {
        /// <summary>
        /// Gap between page origins along Y. DistributePages copies it into the base class's
        /// ChildSize, which this field hides.
        /// </summary>
        public readonly float ChildSize = 1816;
        public Action<bool> SwipeNavigationAttempted;

        protected override float ScrollVelocity => ScrollRect.velocity.y;

        protected override void Start()
        {
            // Applied ahead of base.Start so the base setup already sees vertical mode.
            IsVertical = true;
            ScrollRect.horizontal = false;
            ScrollRect.vertical = true;
            ChildAnchorPoint = new Vector2(0.5f, 0);
            base.Start();
        }

        
        protected override Tween GetScrollTween()
        {
            // Tweens to LerpTarget.y over transitionSpeed seconds, snapping to whole numbers.
            return ScreenContainer.DOLocalMoveY(LerpTarget.y, transitionSpeed, true);
        }
        protected override void DistributePages()
        {
            Screens = ScreenContainer.childCount;

            ScrollRect.horizontalNormalizedPosition = 0;

            float width = 0;

            float y = 0;

            base.ChildSize = ChildSize;
			

            for (int i = 0; i < ScreenContainer.transform.childCount; i++)
            {
                RectTransform child = ScreenContainer.transform.GetChild(i).gameObject.GetComponent<RectTransform>();
                // Pages climb by 1816 each: four pages sit at 0, 1816, 3632 and 5448. The loop's
                // last y then becomes the container's top offset, or 0 with no pages.
                y = (int)(i * ChildSize);
                child.sizeDelta = new Vector2(PanelDimensions.width, PanelDimensions.height);
                child.anchoredPosition = new Vector2(0, y);
                child.anchorMax = child.pivot = child.anchorMin = ChildAnchorPoint;
            }
          
            width = y;
            ScreenContainer.offsetMax = new Vector2(0.0f, width);
        }

        protected override void SetNormalizedPosition(float newValue = 0)
        {
            ScrollRect.verticalNormalizedPosition = newValue;
        }

        protected override void SetScrollContainerPosition()
        {
            ScrollStartPosition = ScreenContainer.localPosition.y;
            // Normalized position is page / (pages − 1); page 1 of 3 gives 0.5.
            SetNormalizedPosition((float)CurrentPage / (Screens - 1));
            OnCurrentScreenChange(CurrentPage);
        }

        public override void OnDrag(PointerEventData eventData)
        {
            Lerp = false;
			float difference = PrevLocalPosition.y - LerpTarget.y;

            // The gap to LerpTarget, capped at 454 units (a quarter page), becomes a 0..1
            // fraction. Each delta is scaled by 0.75 and by 1 − OutCubic(fraction), so the page
            // resists more the further it is pulled from its target.
            float cleanZone = ChildSize * .25f;
            
			float outOfZone = Mathf.Clamp(Mathf.Abs(difference), 0, cleanZone) / cleanZone;
            outOfZone = 1 - OutCubic(outOfZone);
            var rawOffset = eventData.delta * .75f;
            var offset = rawOffset * outOfZone;
            // Horizontal motion is discarded. An upward or zero delta counts as forward.
            offset.x = 0;
            _isScrollingForward = offset.y >= 0;
            OnDirectionChangedAction?.Invoke(_isScrollingForward);
			// The offset accumulates on PrevLocalPosition, one drag event at a time.
			ScreenContainer.localPosition = PrevLocalPosition + offset;
			PrevLocalPosition = ScreenContainer.localPosition;
    
            OnScrollPositionUpdate?.Invoke();
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            PointerDown = false;
            float dragDistance = Vector3.Distance(StartPosition, ScreenContainer.localPosition);
            // Only drags of at least FastSwipeThreshold and under one panel height count as
            // swipes. Outside that range, nothing further happens here.
            if (dragDistance < PanelDimensions.height && dragDistance >= FastSwipeThreshold)
            {
                if (UseFastSwipe)
                {
                    ScrollRect.velocity = Vector3.zero;
                    // Uses the direction recorded by the final drag event.
                    if (_isScrollingForward)
                    {
                        NextScreen();
                    }
                    else
                    {
                        PreviousScreen();
                    }
                }

                // Fires even when UseFastSwipe is false and no page change was requested.
                SwipeNavigationAttempted?.Invoke(_isScrollingForward);
            }
        }
	}
}
