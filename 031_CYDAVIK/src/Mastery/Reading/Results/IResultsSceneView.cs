/*
 * View contract for the results scene: the prefab and locator parents for blurts, tiles and stars,
 * a ticket text, a continue button, settable sound sources, the active activity box, star views
 * and position locators. Its methods show or hide an activity box by ActivityType, set the box
 * texture and play confetti for a star count.
 */
using CYDAVIK.Mastery.Reading.Activities;
using CYDAVIK.SpruceMVC.Interfaces;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CYDAVIK.Mastery.Reading.Results
{
    public interface IResultsSceneView : IView
    {
        GameObject ResultsScenePrefab { get; }
        GameObject BlurtLocatorParent { get; }
        GameObject TilesLocatorParent { get; }
        GameObject StarsParent { get; }
        TextMeshProUGUI TicketValue { get; }
        Button ContinueButton { get; }
        AudioSource BoxFallSFX { get; set; }
        AudioSource DrumRollSFX { get; set; }
        AudioSource CrashSFX { get; set; }
        AudioSource BlurtLookUpSFX { get; set; }
        AudioSource BlurtCheer1StarSFX { get; set; }
        AudioSource BlurtCheer2StarSFX { get; set; }
        AudioSource BlurtCheer3StarSFX { get; set; } 
        GameObject ActiveActivityBox { get; }
        List<StarView> StarView { get; }
        List<Transform> BlurtPositionLocators { get; }
        List<Transform> TilePositionLocators { get; }

        void ShowActivityBox(ActivityType activityType);
        void HideActivityBox();
        void SetBoxTexture(Texture2D texture);
        void PlayConfetti(int starCount);
    }

    /// <summary>
    /// Three ways a results scene can be composed.
    /// </summary>
    public enum ResultSceneType { Mixed, BlurtsOnly, TilesOnly }

    /// <summary>
    /// Internal delegate that maps a stars-earned string to an AudioClip.
    /// </summary>
    internal delegate AudioClip GetAudioClipDelegate(string starsEarned);
}
