/*
 * Holds references into the back-button prefab, resolved by InjectReference from paths under the
 * root. It also holds the two timelines and the showing flag, which the controller and service set
 * through its setters.
 */
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace CYDAVIK.Mastery.Reading.BackButton
{
    public class BackButtonView : View, IBackButtonView
    {
        /// <summary>
        /// BackButtonController.ShowMenu sets this when a transition starts, not when it ends.
        /// </summary>
        public bool IsShowingBackButtonScreen {get; private set;}
        
        [InjectReference]
        public GameObject ReturnToPrefab { get; private set; }

        [InjectReference("Screen/Panel")]
        public GameObject Panel { get; private set; }

        [InjectReference("Screen/Panel/Question_Text")]
        public TextMeshProUGUI QuestionText { get; private set; }

        [InjectReference("Screen/Back_Button")]
        public Button BackRequestButton { get; private set; }

        /// <summary>
        /// This uses the same path as BackRequestButton, read as an Image instead of a Button.
        /// </summary>
        [InjectReference("Screen/Back_Button")]
        public Image BackButtonImage { get; private set; }

        [InjectReference("Screen/Panel/Buttons/Yes_Button")]
        public Button YesButton { get; private set; }

        [InjectReference("Screen/Panel/Buttons/No_Button")]
        public Button NoButton { get; private set; }

        [InjectReference("Screen/Panel/Buttons/Cancel_Button")]
        public Button CancelButton { get; private set; }

        [InjectReference]
        public PlayableDirector PlayableDirector { get; private set; }

        /// <summary>
        /// This is not injected from the prefab and stays null until BackButtonService calls the
        /// setter. A null timeline makes PlayTransition go straight to resolving its promise.
        /// </summary>
        public PlayableAsset ShowBackButtonScreen { get; private set; }

        public PlayableAsset HideBackButtonScreen { get; private set; }

        public void SetIsShowingBackButtonScreen(bool isShowing)
        {
            IsShowingBackButtonScreen = isShowing;
        }

        public void SetBackButtonImage(Sprite s)
        {
            BackButtonImage.sprite = s;
        }

        public void SetShowBackButtonTimeline(PlayableAsset pa)
        {
            ShowBackButtonScreen = pa;
        }

        public void SetHideBackButtonTimeline(PlayableAsset pa)
        {
            HideBackButtonScreen = pa;
        }
    }
}
