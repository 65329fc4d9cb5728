/*
 * Describes the game world's controller. Its promise-returning Setup takes a parent transform,
 * world data, the scene, a content set, a color blacklist and gameplay settings. It also exposes
 * the buttons, animators, helping hand, projector and slider, plus intro and outro playback and
 * switching between the main and level-end areas.
 */
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.Mastery.Reading.HelpingHand.Interfaces;
using CYDAVIK.Mastery.Reading.ReadingWithNano.Gameplay;
using CYDAVIK.Mastery.Reading.ReadingWithNano.GameWorld.Data;
using CYDAVIK.Promises.V1.Interfaces;
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ReadingWithNano.GameWorld
{
  internal interface IGameWorldController
  {
    event ClickableEventHandler HomeButtonClicked;

    IPromise Setup(
      Transform transform,
      GameWorldData data,
      IScene scene,
      IContentSetPayload contentSet,
      string[] colorsBlacklist,
      IGameplaySettings gameplaySettings
    );

    IHelpingHandService HelpingHand { get; set; }
    ProjectorController ProjectorController { get; set; }
    Gameplay.DragAndDrop SliderController { get; set; }
    PlayButton PlayButton { get; }
    NextButton NextButton { get; }
    YesButton YesButton { get; }
    NoButton NoButton { get; }
    PictureButton PictureButton { get; }
    Animator EndGameDialogueAnim { get; }
    Animator IntroAnimator { get; }
    Animator[] OutroAnimators { get; }

    /// <summary>
    /// Returns an IEnumerator&lt;float&gt;, so the caller must step through it, coroutine-style,
    /// for the intro to run; it does not play in a single call.
    /// </summary>
    IEnumerator<float> PlayIntro();

    IEnumerator<float> PlayOutro();

    void CancelHelpingHandMovement();

    void ShowMainArea();

    void ShowLevelEndArea();
  }
}
