using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine.UI;

namespace CYDAVIK.TemplatesBookPlayer
{
    /// <summary>
    /// Base class for interactable page features. Features with a button are
    /// visual indicators for the user to run the page feature.
    /// </summary>
    public abstract class InteractablePageFeature : PageFeature
    {
        /// <summary>
        /// Button to run the feature when tapped.
        /// </summary>
        [UnityEngine.SerializeField]
        private Button _button;
        /// <summary>
        /// Fade tween to show/hide the button.
        /// </summary>
        private Tweener _fadeTween;
        protected Button Button => _button;
        
        public abstract bool ShouldHideOtherFeaturesWhenTapped { get; }
        
        /// <summary>
        /// Adjust the length of the tweening using the on and off values of the fade tween.
        /// </summary>
        private const float _fadeOnDuration = 0.45f;
        private const float _fadeOffDuration = 0.1f;
        
        /// <summary>
        /// Called when the PageFeature is loaded.
        /// </summary>
        /// <returns> A UniTask to be completed when the setup is complete. </returns>
        public override UniTask Initialize()
        {
            // The listener discards the returned UniTask, so a click starts the feature without
            // awaiting it; subclasses that override Initialize without calling base never get this
            // listener.
            Button.onClick.AddListener(() => StartTask());

            return UniTask.CompletedTask;
        }

        /// <summary>
        /// Show the button to the user.
        /// </summary>
        /// <returns> A UniTask to be completed when the fade is complete. </returns>
        public virtual async UniTask Show(bool fadeOn = true)
        {
            // Killing the previous tween first stops a running Hide from fading the image back out
            // after this Show starts.
            _fadeTween?.Kill();
            // A zero duration makes the fade land on full alpha at once rather than animating.
            _fadeTween = Button.image.DOFade(1, fadeOn ? _fadeOnDuration : 0);
            await _fadeTween.AsyncWaitForCompletion();
        }

        /// <summary>
        /// Hide the button from the user.
        /// </summary>
        /// <returns> A UniTask to be completed when the fade is complete. </returns>
        public virtual async UniTask Hide(bool fadeOff = true)
        {
            _fadeTween?.Kill();
            // Hiding uses a much shorter fade than showing (0.1s against 0.45s), so the button
            // disappears almost immediately.
            _fadeTween = Button.image.DOFade(0, fadeOff ? _fadeOffDuration : 0);
            await _fadeTween.AsyncWaitForCompletion();
        }

        /// <summary>
        /// Toggle the interactivity of the button.
        /// </summary>
        /// <param name="isInteractive"> Whether the button should be interactive. </param>
        public virtual void ToggleInteractivity(bool isInteractive)
        {
            // Only the image's raycast target changes, so the button still looks enabled while
            // taps pass through it.
            Button.image.raycastTarget = isInteractive;
        }

        /// <summary>
        /// Clean up the feature. Can be overridden to add additional
        /// cleanup logic.
        /// </summary>
        public override void Dispose()
        {
            // All click listeners are removed, including any a subclass added, before the base
            // clears the event callbacks.
            Button.onClick.RemoveAllListeners();
            base.Dispose();
        }
    }
}
