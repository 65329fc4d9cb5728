/*
 * Drives a round-progress bar in the UI. Init collects the icons that GetChildren returns for the
 * name "RoundIcon" under the parent rect, then hides the bar. Each AnimateRound call turns icons
 * on or off from RoundCount and Round, tweens the progress fill, resizes this rect to the laid-out
 * parent, scrolls the bar into view, blinks the current icon and scrolls the bar back out. Each
 * icon needs three children: 0 for off, 1 for the current round and 2 for complete. Set RoundCount
 * before Round, because Round is clamped against the current RoundCount.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CYDAVIK.MasteryUtilities.TransformExtensions;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CYDAVIK.TemplatesGameLogic.Views.Template.RoundTracker
{
    public class RoundTrackerView : MonoBehaviour
    {
        private const string _ChildRoundTransformName = "RoundIcon";
    
        [SerializeField] private RectTransform _parentRectTransform;
        [SerializeField] private RectTransform _barRectTransform;
        [SerializeField] private RectTransform _progressBarRectTransform;
        [SerializeField] private RectTransform _topScrim;
        /// <summary>
        /// Fill width added per completed round: width = multiplier * Round, so 100 * 3 = 300
        /// units.
        /// </summary>
        [SerializeField] private float _progressBarSizeMultiplier = 100;
        
        [Header("Config")]
        [SerializeField] private float _scrollAmount = 100;
        [SerializeField] private float _scrollDuration = 1.25f;
        [SerializeField] private float _scrollBeforeDelay = .55f;
        /// <summary>
        /// BlinkRound toggles 2 * max(1, count) + 1 times, so 2 gives 5 toggles, ending with the on
        /// child shown.
        /// </summary>
        [SerializeField] private int _blinkCount = 2;
        /// <summary>
        /// Seconds between toggles, cut to whole milliseconds: .0667 gives 66 ms.
        /// </summary>
        [SerializeField] private float _blinkDelay = .0667f;

        private readonly List<RoundIcon> _roundIcons = new();
        private RectTransform _rectTransform;
        /// <summary>
        /// This is set while the scroll, blink and scroll sequence runs, so an overlapping call
        /// only refreshes icons and sizes.
        /// </summary>
        private bool _animatingRound;
        private int _round;
        private int _roundCount;

        public GameObject GameObject => gameObject;

        public int Round
        {
            get => _round;
            // Clamped to 0..RoundCount-1. With RoundCount 5, setting 7 stores 4 and -1 stores 0;
            // with RoundCount 0 it always stores 0.
            set => _round = Math.Max(0, Math.Min(value, RoundCount - 1));
        }

        public int RoundCount
        {
            get => _roundCount;
            set => _roundCount = Math.Max(0, value);
        }

        /// <summary>
        /// This is the number of icons found by Init, which can differ from RoundCount; icons past
        /// RoundCount are hidden.
        /// </summary>
        private int TotalRoundCount => _roundIcons.Count;
    

        public void Init()
        {
            _rectTransform = (RectTransform)transform;
        
            _roundIcons.Clear();
            // When GetChildren yields null, no icons are registered and the later loops do
            // nothing.
            var roundTransforms = _parentRectTransform.transform?.GetChildren(_ChildRoundTransformName);
            if (roundTransforms != null)
            {
                foreach (var trans in roundTransforms)
                {
                    var roundIcon = new RoundIcon { Transform = trans, };
                    _roundIcons.Add(roundIcon);
                }
            }
        
            Hide();
        }
    
        public async UniTask AnimateRound()
        {
            ToggleRoundCount();
            for (var i = 0; i < TotalRoundCount; i++)
            {
                ToggleInstantlyRound(i);
            }

            ResizeProgressBar();

            ResizeRoot();

            // With no rounds the layout is still refreshed, but nothing scrolls or blinks.
            if (RoundCount == 0)
            {
                return;
            }
        
            // A call made during a running animation updates states, fill and size, then returns
            // without restarting the animation.
            if (_animatingRound)
            {
                return;
            }

            _animatingRound = true;
        
            // The bar snaps back to +_scrollAmount, so every animation runs from there down to 0
            // and back up.
            Hide();
        
            // The scrim tween shares the scroll's duration and delay but is not awaited, so it
            // runs alongside the scroll.
            TweenTopScrimColor(Color.white);
            
            await ScrollRound(-_scrollAmount, _scrollDuration, _scrollBeforeDelay);
            await BlinkRound(Round);

            TweenTopScrimColor(Color.clear);
            
            await ScrollRound(_scrollAmount, _scrollDuration, _scrollBeforeDelay);
        
            _animatingRound = false;
        }

        private void Hide()
        {
            _barRectTransform.anchoredPosition = _scrollAmount * Vector2.up;
        }

        private void TweenTopScrimColor(Color color)
        {
            if (_topScrim != null)
            {
                _topScrim.GetComponent<Image>().DOColor(color, _scrollDuration).SetDelay(_scrollBeforeDelay);
            }
        }
        
        private void ResizeRoot()
        {
            _ = _rectTransform.sizeDelta;
            
            // Forcing the layout pass now makes the parent's sizeDelta include icons shown or
            // hidden this frame before it is copied to this rect.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_parentRectTransform);

            _rectTransform.sizeDelta = new Vector2(_parentRectTransform.sizeDelta.x, _parentRectTransform.sizeDelta.y);
        }

        private void ResizeProgressBar()
        {
            var barSize = _progressBarRectTransform.sizeDelta;
            barSize.x = _progressBarSizeMultiplier * Round;
            // This one-second tween is not awaited, so the fill animates while the scroll plays.
            _progressBarRectTransform.DOSizeDelta(barSize, duration: 1);
        }

        private void ToggleRoundCount()
        {
            for (var i = 0; i < TotalRoundCount; i++)
            {
                var roundIcon = _roundIcons[i];
                // Example: with RoundCount 3 and 5 icons, icons 0 to 2 are active.
                var active = i < RoundCount;
                var offTransform = roundIcon.Transform.GetChild(0);
                // Child 2 is the complete state; it is cleared here so that ToggleInstantlyRound
                // can redraw completion from Round.
                var onTransform = roundIcon.Transform.GetChild(2);
                
                roundIcon.Transform.gameObject.SetActive(true);
                offTransform.gameObject.SetActive(active);
                onTransform.gameObject.SetActive(false);
                roundIcon.Active = active;
            }
        }

        private void ToggleInstantlyRound(int index)
        {
            if (index < 0 || index >= TotalRoundCount)
            {
                return;
            }
        
            var roundIcon = _roundIcons[index];
            if (roundIcon.Active == true)
            {
                var offTransform = roundIcon.Transform.GetChild(0);
                var onTransform = roundIcon.Transform.GetChild(1);
                var completeTransform = roundIcon.Transform.GetChild(2);
                // Earlier rounds show complete, and the current and later rounds show off. With
                // Round 2, icons 0 and 1 are complete and icons from 2 on are off.
                if (index < Round)
                {
                    offTransform.gameObject.SetActive(false);
                    onTransform.gameObject.SetActive(false);
                    completeTransform.gameObject.SetActive(true);
                }
                else if (index >= Round)
                {
                    offTransform.gameObject.SetActive(true);
                    onTransform.gameObject.SetActive(false);
                }
            }

            // Icons past RoundCount are hidden entirely.
            roundIcon.Transform.gameObject.SetActive(roundIcon.Active);
        }

        private async Task BlinkRound(int index)
        {
            // capped index
            index %= _roundIcons.Count;
        
            var roundIcon = _roundIcons[index];
            if (roundIcon.Active == true)
            {
                var offTransform = roundIcon.Transform.GetChild(0);
                var onTransform = roundIcon.Transform.GetChild(1);
                var _ = roundIcon.Transform.GetChild(2);

                var active = false;
                for (var i = 0; i < 2 * Math.Max(1, _blinkCount) + 1; i++)
                {
                    // With ignoreTimeScale set to false, the delay follows Time.timeScale.
                    await UniTask.Delay((int)(_blinkDelay * 1000f), ignoreTimeScale: false);
                    active = !active;
                    offTransform.gameObject.SetActive(!active);
                    onTransform.gameObject.SetActive(active);
                }
            }
        }
    
        private async Task ScrollRound(float amount, float duration, float delay)
        {
            // SetRelative makes the amount an offset from the current anchored Y. Awaiting
            // completion keeps the blink from starting before the bar has arrived.
            await _barRectTransform
                .DOAnchorPosY(amount, duration)
                .SetRelative()
                .SetDelay(delay)
                .SetEase(Ease.OutQuint)
                .AsyncWaitForCompletion()
                .AsUniTask();
        }

        /// <summary>
        /// Per-icon record; Active tells whether the icon's index is below RoundCount.
        /// </summary>
        private class RoundIcon
        {
            public Transform Transform { get; set; }
            public bool Active { get; set; }
        }
    }
}
