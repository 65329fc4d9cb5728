/*
 * View contract for the loading screen. It exposes the background, transition and fade images,
 * text, the normal and pretest screen objects, lines, a cancel button, an animated robot, a
 * progress slider, solid color screens, a pretest icon and dots, a Blurt transform, and sound
 * sources for taps and celebration.
 */
using CYDAVIK.SpruceMVC.Interfaces;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CYDAVIK.Mastery.Reading.LoadingScreen
{
    public interface ILoadingScreenView : IView
    {
        GameObject LoadingScreenPrefab { get; }

        Image ImageBackground { get; }

        Image Transition { get; }

        Image BlackFade { get; }

        TextMeshProUGUI Text { get; }

        GameObject ScreenObject { get; }

        GameObject PretestScreenObject { get; }

        List<Image> Lines { get; }

        Button CancelButton { get; }

        Animator RobotAnimator { get; }

        Slider ProgressBar { get; }

        GameObject SolidColorScreens { get; }
        GameObject PretestLoadingIconParent { get; }
        Image PretestLoadingIcon { get; }
        RectTransform PretestDotsParent { get; }
        List<GameObject> SolidColorScreensList { get; }
        RectTransform Blurt { get; }

        /// <summary>
        /// Four Blurt tap sounds and two Bitsy tap sounds are exposed as separate sources.
        /// </summary>
        AudioSource TapBlurt1SFX { get; }
        AudioSource TapBlurt2SFX { get; }
        AudioSource TapBlurt3SFX { get; }
        AudioSource TapBlurt4SFX { get; }
        AudioSource TapBitsy1SFX { get; }
        AudioSource TapBitsy2SFX { get; }
        AudioSource CelebrateSFX { get; }
    }
}
