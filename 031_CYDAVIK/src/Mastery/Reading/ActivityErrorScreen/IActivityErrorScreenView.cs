/*
 * View contract for the activity error screen: exposes its prefab, panel, fade image, back button
 * and sound, plus a flag set through SetIsShowingActivityErrorScreen.
 */
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;
using UnityEngine.UI;

namespace CYDAVIK.Mastery.Reading.ActivityErrorScreen
{
    public interface IActivityErrorScreenView : IView
    {
        bool IsShowingActivityErrorScreen { get; }

        GameObject ActivityErrorScreenPrefab { get; }
        GameObject Panel { get; }
        Image BlackFade { get; }
        Button BackButton { get; }
        AudioSource UhOhAudio { get; }
        void SetIsShowingActivityErrorScreen(bool isShowing);
    }
}
