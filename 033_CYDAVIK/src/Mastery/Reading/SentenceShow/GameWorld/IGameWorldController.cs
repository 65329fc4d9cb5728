using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.Mastery.Reading.HelpingHand.Interfaces;
using CYDAVIK.Mastery.Reading.SentenceShow.GameWorld.Data;
using CYDAVIK.Mastery.Reading.SentenceShow.Gameplay;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SentenceShow.GameWorld
{
    /// <summary>
    /// The stage: its buttons (raised as events once Setup has resolved), slider, animator and
    /// audience, and the switches of the ear and submit buttons.
    /// </summary>
    internal interface IGameWorldController
    {
        event ClickableEventHandler EarButtonClicked;
        event ClickableEventHandler SubmitButtonClicked;
        event ClickableEventHandler CurtainButtonClicked;
        event ClickableEventHandler FloorButtonClicked;
        event ClickableEventHandler TrayButtonClicked;

        Camera MainCamera { get; }
        bool EarButtonEnabled { get; set; }
        bool SubmitButtonEnabled { get; set; }
        bool TrayHasBeenFilled { get; set; }
        Transform EarButtonTransform { get; set; }
        Transform SubmitButtonTransform { get; set; }
        Transform CurtainButtonTransform { get; set; }
        Vector3 CurtainButtonPosition { get; set; }
        /// <summary>
        /// While set, a dropped tile goes to the first empty bench slot whatever its target.
        /// </summary>
        bool ForceCorrectAnswer { get; set; }
        bool SwiveledSubmitStand { get; set; }
        SentenceShowSlider SliderScript { get; set; }
        PracticeGameplayController PracticeGameplayController { get; set; }
        IHelpingHandService HelpingHand { get; set; }
        Animator StageAnimator { get; set; }
        AudienceTile[] AudienceTiles { get; set; }

        IPromise Setup(Transform transform, GameWorldData data, IScene scene, IContentSetPayload contentSet, string[] colorsBlacklist);
        void StopAllAudio();
        void ToggleSubmitButton(bool toggle, bool glow = false);
        void ToggleEarButton(bool toggle, bool glow = false);
    }
}
