/*
 * View contract for the back button menu: the prefab, the panel, the question text and four
 * buttons, plus a PlayableDirector with show and hide timeline assets. Setters swap the back
 * button sprite and either timeline, and a flag records whether the screen is showing.
 */
using CYDAVIK.SpruceMVC.Interfaces;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace CYDAVIK.Mastery.Reading.BackButton
{
    public interface IBackButtonView : IView
    {
        bool IsShowingBackButtonScreen { get; }
        GameObject ReturnToPrefab { get; }
        GameObject Panel { get; }
        TextMeshProUGUI QuestionText { get; }
        Button BackRequestButton { get; }
        Button YesButton { get; }
        Button NoButton { get; }
        Button CancelButton { get; }
        PlayableDirector PlayableDirector { get; }
        PlayableAsset ShowBackButtonScreen { get; }
        PlayableAsset HideBackButtonScreen { get; }

        void SetIsShowingBackButtonScreen(bool isShowing);
        void SetBackButtonImage(Sprite s);
        void SetShowBackButtonTimeline(PlayableAsset pa);
        void SetHideBackButtonTimeline(PlayableAsset pa);
    }
}
