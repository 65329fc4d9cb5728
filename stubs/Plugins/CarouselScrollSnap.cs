// Stand-in for UI Extensions' CarouselScrollSnap: the pages under a ScrollRect's content, one screen apart, snapped
// to with a tween (NextScreen / PreviousScreen); drags are left to the subclass; a drag that ends off a page snaps back.
using System;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    public abstract class CarouselScrollSnap : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public float transitionSpeed = 0.5f;
        public bool UseFastSwipe;
        public float FastSwipeThreshold = 100f;
        public float ChildSize;
        public Action<bool> OnDirectionChangedAction;
        public Action OnScrollPositionUpdate;
        /// <summary>Raised with the new page once the snap to it has ended.</summary>
        public UnityEvent<int> OnSelectionChangeEndEvent = new UnityEvent<int>();

        protected ScrollRect ScrollRect;
        protected RectTransform ScreenContainer;
        protected int Screens;
        protected bool IsVertical;
        protected bool Lerp;
        protected bool PointerDown;
        protected bool _isScrollingForward;
        protected Vector2 ChildAnchorPoint;
        protected Vector3 LerpTarget;
        protected Vector2 PrevLocalPosition;
        protected Vector3 StartPosition;
        protected Rect PanelDimensions;
        protected float ScrollStartPosition;
        private Tween _tween;

        public int CurrentPage { get; protected set; }

        protected abstract float ScrollVelocity { get; }
        protected abstract Tween GetScrollTween();
        protected abstract void DistributePages();
        protected abstract void SetNormalizedPosition(float newValue = 0);
        protected abstract void SetScrollContainerPosition();
        public abstract void OnDrag(PointerEventData eventData);
        public abstract void OnEndDrag(PointerEventData eventData);

        protected virtual void Awake()
        {
            ScrollRect = GetComponent<ScrollRect>();
            ScreenContainer = ScrollRect.content;
        }

        protected virtual void Start()
        {
            PanelDimensions = ((RectTransform)transform).rect;
            UpdateLayout();
        }

        /// <summary>Lays the pages out again (after pages were added) and stands on the current one.</summary>
        public void UpdateLayout()
        {
            DistributePages();
            SetScrollContainerPosition();
            LerpTarget = ScreenContainer.localPosition;
            PrevLocalPosition = ScreenContainer.localPosition;
        }

        protected virtual void Update()
        {
            if (!PointerDown && !Lerp && (Vector2)ScreenContainer.localPosition != (Vector2)LerpTarget)
            {
                GoToScreen(CurrentPage);
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            _tween?.Kill();
            PointerDown = true;
            StartPosition = ScreenContainer.localPosition;
            PrevLocalPosition = ScreenContainer.localPosition;
        }

        public void NextScreen()
        {
            if (CurrentPage < Screens - 1)
            {
                GoToScreen(CurrentPage + 1);
            }
        }

        public void PreviousScreen()
        {
            if (CurrentPage > 0)
            {
                GoToScreen(CurrentPage - 1);
            }
        }

        protected void OnCurrentScreenChange(int currentScreen)
        {
            CurrentPage = currentScreen;
        }

        protected float OutCubic(float value)
        {
            return 1 - Mathf.Pow(1 - value, 3);
        }

        private void GoToScreen(int page)
        {
            _tween?.Kill();
            CurrentPage = page;
            var position = ScrollStartPosition - page * ChildSize;
            var current = ScreenContainer.localPosition;
            LerpTarget = IsVertical ? new Vector3(current.x, position, current.z) : new Vector3(position, current.y, current.z);
            Lerp = true;
            _tween = GetScrollTween().OnComplete(() =>
            {
                Lerp = false;
                PrevLocalPosition = ScreenContainer.localPosition;
                OnSelectionChangeEndEvent.Invoke(CurrentPage);
            });
        }
    }
}
