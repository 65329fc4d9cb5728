/*
 * Binds the loading screen's objects, images, audio sources and controls by hierarchy path through
 * InjectReference. When the view is ready, it keeps the loading screen prefab across scene loads
 * and builds two lists for other code to use. The first holds the transition's child images,
 * hidden and moved to x = -1920; the second holds the direct children of the pretest solid colour
 * screens container, in hierarchy order.
 */
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

namespace CYDAVIK.Mastery.Reading.LoadingScreen
{
    public class LoadingScreenView : View, ILoadingScreenView
    {
        /// <summary>
        /// The only reference bound without a path; OnReady marks it to survive scene loads.
        /// </summary>
        [InjectReference]
        public GameObject LoadingScreenPrefab { get; private set; }

        [InjectReference("Screen")]
        public GameObject ScreenObject { get; private set; }

        [InjectReference("PretestScreen")]
        public GameObject PretestScreenObject { get; private set; }

        [InjectReference("Screen/Loading_Background")]
        public Image ImageBackground { get; private set; }

        [InjectReference("Transition")]
        public Image Transition { get; private set; }
        
        [InjectReference("BlackFade")]
        public Image BlackFade { get; private set; }
        
        [InjectReference("Screen/Loading_Text")]
        public TextMeshProUGUI Text { get; private set; }

        [InjectReference("Screen/Loading_Robot")]
        public Animator RobotAnimator { get; private set; }

        /// <summary>
        /// Filled only in OnReady, so it is null before the view is ready.
        /// </summary>
        private List<Image> _lines;
        public List<Image> Lines { get { return _lines; } private set { _lines = value; } }

        [InjectReference("Screen/ProgressBar")]
        public Slider ProgressBar { get; private set; }

        [InjectReference("Screen/CancelButton")]
        public Button CancelButton { get; private set; }
        
        [InjectReference("PretestScreen/SolidColorScreens")]
        public GameObject SolidColorScreens { get; private set; }
        
        /// <summary>
        /// Filled in OnReady from the direct children of SolidColorScreens; null before then.
        /// </summary>
        private List<GameObject> _solidColorScreensList;
        public List<GameObject> SolidColorScreensList { get { return _solidColorScreensList; } private set { _solidColorScreensList = value; } }

        [InjectReference("PretestScreen/Loading_Icon")]
        public GameObject PretestLoadingIconParent { get; private set; }
        [InjectReference("PretestScreen/Loading_Icon/Image")]
        public Image PretestLoadingIcon { get; private set; }
        [InjectReference("PretestScreen/Loading_Icon/Dots")]
        public RectTransform PretestDotsParent { get; private set; }
        
        [InjectReference("Screen/Blurt")]
        public RectTransform Blurt { get; private set; }

        /// <summary>
        /// Four blurt tap sounds, two bitsy tap sounds and a celebration sound follow, each found
        /// by name under Audio.
        /// </summary>
        [InjectReference("Audio/TapBlurt1")]
        public AudioSource TapBlurt1SFX { get; private set; }
        
        [InjectReference("Audio/TapBlurt2")]
        public AudioSource TapBlurt2SFX { get; private set; }
        
        [InjectReference("Audio/TapBlurt3")]
        public AudioSource TapBlurt3SFX { get; private set; }
        
        [InjectReference("Audio/TapBlurt4")]
        public AudioSource TapBlurt4SFX { get; private set; }
        
        [InjectReference("Audio/TapBitsy1")]
        public AudioSource TapBitsy1SFX { get; private set; }
        
        [InjectReference("Audio/TapBitsy2")]
        public AudioSource TapBitsy2SFX { get; private set; }

        [InjectReference("Audio/Celebrate")]
        public AudioSource CelebrateSFX { get; private set; }

        public override void OnReady()
        {
            base.OnReady();
            // DontDestroyOnLoad keeps the prefab object, with its children, when Unity loads
            // another scene.
            DontDestroyOnLoad(LoadingScreenPrefab);

            // A fresh list on each OnReady replaces any earlier one.
            Lines = new List<Image>();
            // The true argument includes inactive children, and the result also contains the
            // Transition image itself, which the loop skips.
            Image[] lines = Transition.transform.GetComponentsInChildren<Image>(true);
            foreach(Image line in lines)
            {
                if(line != Transition)
                {
                    line.gameObject.SetActive(false);
                    // Only x changes; y is kept from the line's current anchored position.
                    line.GetComponent<RectTransform>().anchoredPosition = new Vector2(-1920, line.GetComponent<RectTransform>().anchoredPosition.y);
                    Lines.Add(line);
                }
            }
            
            SolidColorScreensList = new List<GameObject>();
            // GetChild walks direct children only, so nested objects are not listed.
            for (int i = 0; i < SolidColorScreens.transform.childCount; i++)
            {
                SolidColorScreensList.Add(SolidColorScreens.transform.GetChild(i).gameObject);
            }
        }
    }
}
