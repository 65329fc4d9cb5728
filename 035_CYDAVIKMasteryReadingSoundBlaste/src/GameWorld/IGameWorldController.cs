/*
 * Declares the contract for the game world. It exposes events for blurt and lever drags and for
 * home, submit, word card, lever, shelf, cubby and slot clicks. It also offers blurt movement,
 * expression, input and grouping calls, access to the boombox, sound sheet, word card and helping
 * hand, and sound-timing helpers. Its own comment sets the call order: link events after Setup and
 * unlink them before Cleanup. Between rounds, DiscardBlurtsInUse comes first and
 * GrabNewBlurtsFromDome after it.
 */
using System.Collections;
using System.Collections.Generic;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.Mastery.Reading.HelpingHand.Interfaces;
using CYDAVIK.Mastery.Reading.SoundBlaster.Blurts;
using CYDAVIK.Mastery.Reading.SoundBlaster.Boombox;
using CYDAVIK.Mastery.Reading.SoundBlaster.GameWorld.Data;
using CYDAVIK.Mastery.Reading.SoundBlaster.Gameplay;
using CYDAVIK.Mastery.Reading.SoundBlaster.SoundSheet;
using CYDAVIK.Mastery.Reading.SoundBlaster.WordCard;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.GameWorld
{
    internal interface IGameWorldController
    {
        // ACT LIFECYCLE
        // Events, always link after Setup, always unlink before Cleanup
        event DraggableEventHandler BlurtDragged;
        event DraggableEventHandler LeverDragged;
        event BlurtStateChangedHandler BlurtStateChanged;
        event ClickableEventHandler HomeButtonClicked;
        event ClickableEventHandler SubmitButtonClicked;
        event ClickableEventHandler WordCardClicked;
        event ClickableEventHandler LeverClicked;
        event ClickableEventHandler ShelfClicked;
        event ClickableEventHandler CubbyClicked;
        event ClickableEventHandler Slot1Clicked;
        event ClickableEventHandler Slot2Clicked;
        event ClickableEventHandler Slot3Clicked;
        /// <summary>
        /// Returns an IPromise; colorsBlacklist has the same type as the ColorsBlacklist setting in
        /// IGameplaySettings.
        /// </summary>
        IPromise Setup(Transform transform, GameWorldData data, IScene scene, IContentSetPayload contentSet, string[] colorsBlacklist);
        IHelpingHandService HelpingHand { get; }
        void CancelHelpingHandMovement();

        // INTERNAL INTERFACES
        IBlurtController GetBlurtBySound(string soundId);
        IPromise WalkBlurtsToRestPositions(bool shouldLineUp);
        /// <summary>
        /// Returns void, unlike the Walk and Jump calls below, which return promises.
        /// </summary>
        void MoveBlurtToScreenPosProjectedOnDefaultPlane(IBlurtController blurt, Vector2 screenPosition);
        IPromise WalkBlurtToDefaultPlane(IBlurtController blurt, bool alsoTranslateToDefaultRegion = false);
        /// <summary>
        /// jumpStrength and jumpDuration have no defaults; alsoTranslateToDefaultRegion defaults to
        /// false in both the Walk and Jump calls.
        /// </summary>
        IPromise JumpBlurtToDefaultPlane(IBlurtController blurt, float jumpStrength, float jumpDuration, bool alsoTranslateToDefaultRegion = false);
        void SetAllBlurtsDraggableEnabled(bool toEnable);
        void SetBlurtIdleBreaksEnabled(bool toEnable);
        /// <summary>
        /// These defaults (all blurts, randomized time) are absent on
        /// IBlurtsGroupController.MakeBlurtsPlayExpression, which takes every argument explicitly.
        /// </summary>
        IPromise MakeBlurtsPlayExpression(BlurtExpression expression, bool onlyUnplacedBlurts = false, bool randomizeTime = true);
        void SetAllBlurtsStates(BlurtState state);
        IPromise PlayBlurtsLinking(bool toLink);
        IWordCardController WordCard { get; }
        List<IBlurtController> GetUnplacedBlurts();
        IPromise PlayBlurtUnison();
        /// <summary>
        /// allow has no default here, unlike in AllowBlurtInput.
        /// </summary>
        void AllowBlurtInput(bool allow = true);
        void AllowSpecificBlurtInput(bool allow, IBlurtController blurt);
        IPromise ShuffleBlurtsOrder();
        void SetBlurtsLookAtTarget(IBlurtController blurt, bool onlyUnplacedBlurts);
        void SetBlurtPhonemes();
        void SetupDefaultBlurts(bool instantMovement = true, bool dontUpdateDoneButton = false);
        /// <summary>
        /// Same defaults as IBoomboxController.ResetBlurtsBackToHome, but without the blurts array
        /// parameter.
        /// </summary>
        IEnumerator<float> ResetBlurtsBackToHome(float jumpPower = .04f, bool noUpdate = false);
        Camera GetMainCamera { get; }
        DeletionGameplaySettings Settings { get; set; }
        void BlurtGroupSetBlurts(IBlurtController[] blurts);
        IBoomboxController BoomBox { get; }
        ISoundSheetController SoundSheet { get; }
        IBlurtController[] SoundSheetBlurts { get; }
        Transform BlurtDragZDummy { get; }
        Transform LeftBlurtCollider { get; }
        Transform RightBlurtCollider { get; }
        Transform ScoreCardScene { get; }
        Transform SceneTransform { get; }
        Transform[] SoundSheetBlurtSpawnLocation { get; }
        GameWorldData Data { get; }
        IBlurtController[] GetDomeBlurtsArray { get; }
        IBlurtController[] GetIntroBlurtsArray { get; }
        IBlurtController[] GetDefaultBlurtsArray { get; }
        Transform BoomboxRestLocation { get; }
        void DiscardBlurtsInUse();  // call on minigame completion to refresh blurts for next round
        void GrabNewBlurtsFromDome();  // call after discard to get the fresh blurts catches when we discard 
        void SetSubmitButtonEnabled(bool toEnable = true, bool alsoUpdateButtonView = true);
        void ShowMainArea();
        void Pause();
        void Resume();
        /// <summary>
        /// Sound timing: WaitUntilSoundDone returns a float, while WaitForSound and
        /// WaitForAdditionalTime are coroutine forms; SoundTimeWaited can be set from outside.
        /// </summary>
        float SoundTimeWaited { get; set; }
        float WaitUntilSoundDone(string soundId);
        IEnumerator<float> WaitForSound(string soundId);
        IEnumerator<float> WaitForAdditionalTime(float timeToWait);
    }
}
