/*
 * Holds the activity error popup's scene references, filled by InjectReference from paths under
 * the screen root, plus a flag the controller sets whenever it shows or hides the popup.
 */
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using UnityEngine;
using UnityEngine.UI;

namespace CYDAVIK.Mastery.Reading.ActivityErrorScreen
{
    public class ActivityErrorScreenView : View, IActivityErrorScreenView
    {
        public bool IsShowingActivityErrorScreen { get; private set; }

        /// <summary>
        /// Has no path, and is the object ActivityErrorScreenService destroys in Destroy.
        /// </summary>
        [InjectReference]
        public GameObject ActivityErrorScreenPrefab { get; private set; }

        [InjectReference("Screen/Panel")]
        public GameObject Panel { get; private set; }

        [InjectReference("Screen/BlackFade")]
        public Image BlackFade { get; private set; }

        [InjectReference("Screen/Panel/Button/BackButton")]
        public Button BackButton { get; private set; }

        [InjectReference("Screen/UhOh")] 
        public AudioSource UhOhAudio { get; private set; }

        public void SetIsShowingActivityErrorScreen(bool isShowing)
        {
            IsShowingActivityErrorScreen = isShowing;
        }
    }
}
