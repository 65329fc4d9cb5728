/*
 * Manages the previous and next page buttons. Init wires their clicks to the
 * OnPreviousButtonPressed and OnNextButtonPressed actions and starts both hidden and
 * non-interactive. The page-event methods then show or hide each button for the card being moved
 * to. Every change goes through ToggleButtonEnabled, which sets interactable at once and fades the
 * image alpha over 0.4 seconds. Init must run first so that the click listeners exist.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace CYDAVIK.TemplatesBookPlayer.Widgets.UI
{
    public class BookUIController : MonoBehaviour
    {
        public Action OnPreviousButtonPressed;
        public Action OnNextButtonPressed;

        [SerializeField]
        private Button _previousButton;
        [SerializeField]
        private Button _nextButton;

        private const float _buttonFadeTime = 0.4f;
        /// <summary>
        /// White with zero alpha, so a later fade to alpha 1 shows the button untinted.
        /// </summary>
        private readonly Color _actualClear = new Color(1,1,1,0);
        public void Init()
        {
            _previousButton.onClick.AddListener(()=> PreviousPageButton_Click(Input.mousePosition));
            _nextButton.onClick.AddListener(()=> NextPageButton_Click(Input.mousePosition));

            //Start buttons hidden, they'll be told when to show.
            _nextButton.image.color = _actualClear;
            _nextButton.interactable = false;
            _previousButton.image.color = _actualClear;
            _previousButton.interactable = false;
        }

        public void ToggleNavButtons(bool showPrevButton, bool showNextButton)
        {
            ToggleButtonEnabled(_previousButton, showPrevButton);
            ToggleButtonEnabled(_nextButton, showNextButton);
        }

        #region Navigation events (UI visuals)
        /// <summary>
        /// Shows next unless this card is the last page; the previous button is left as it is.
        /// </summary>
        public void UpdateUIOnPageCompletion(Card toCard)
        {
            //Once we run a page, we enable next, but save disablement of 
            //"previous" button execution in transition end.
            
            ToggleButtonEnabled(_nextButton, !toCard.Data.IsLastPage);
        }
        public void UpdateUIOnPageTransitionBegin(Card toCard)
        {
            //Before the page transitions so we temperarily 
            //disable both buttons while it is in motion.
            FadeOffButtons();
        }

        /// <summary>
        /// Previous shows on every page but the first. Next shows only when the card has
        /// HasFinishedAll set and is not last. For example, arriving at page 3 of 5 before
        /// HasFinishedAll is set shows only previous, and UpdateUIOnPageCompletion reveals next
        /// later.
        /// </summary>
        public void UpdateUIOnPageTransitionEnd(Card toCard)
        {
            ToggleButtonEnabled(_previousButton, !toCard.Data.IsFirstPage);
            ToggleButtonEnabled(_nextButton, (toCard.Data.HasFinishedAll && !toCard.Data.IsLastPage));
        }
        #endregion

        /// <summary>
        /// Hides and disables both buttons with the same fade used during transitions.
        /// </summary>
        public void Disable()
        {
            FadeOffButtons();
        }
        private void PreviousPageButton_Click(Vector3 mousePosition)
        {
            OnPreviousButtonPressed?.Invoke();
        }

        private void NextPageButton_Click(Vector3 mousePosition)
        {
            OnNextButtonPressed?.Invoke();
        }

        /// <summary>
        /// Also switches raycastTarget, so a button turned off here stops catching pointer events
        /// entirely. The other paths leave raycastTarget unchanged.
        /// </summary>
        public void ToggleNextButton(bool enabled)
        {
            _nextButton.image.raycastTarget = enabled;
            ToggleButtonEnabled(_nextButton, enabled);
        }
        public void TogglePreviousButton(bool enabled)
        {
            _previousButton.image.raycastTarget = enabled;
            ToggleButtonEnabled(_previousButton, enabled);
        }
        /// <summary>
        /// interactable changes instantly while the fade takes 0.4 s, so a button turned off
        /// mid-fade cannot be clicked even while it is still visible.
        /// </summary>
        private void ToggleButtonEnabled(Button button, bool enabled)
        {
            //Set disabled first for interactibility
            button.interactable = enabled;
            
            //Then animate to transparent.
            float endAlpha = enabled ? 1 : 0;
            
            button.image.DOFade(endAlpha, _buttonFadeTime);
        }
        private void FadeOffButtons()
        {
            ToggleButtonEnabled(_previousButton, false);
            ToggleButtonEnabled(_nextButton, false);
        }
    }
}
