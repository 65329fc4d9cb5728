/*
 * Contract for the game world that hosts the pinball machine, cameras, side colliders, blurts and
 * helping hand. It forwards home and done clicks, blurt and lever drags, lever clicks and blurt
 * state changes as events, and it offers Pause and Resume along with camera moves for intro,
 * outro, chime, slime and launch.
 */
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.HelpingHand.Interfaces;
using CYDAVIK.Mastery.Reading.SlimeTime.Blurts;
using CYDAVIK.Mastery.Reading.SlimeTime.Gameplay;
using CYDAVIK.Mastery.Reading.SlimeTime.GameWorld.Data;
using CYDAVIK.Mastery.Reading.SlimeTime.PinballMachine;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;
using CYDAVIK.GameSdk.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.SlimeTime.GameWorld
{
    internal interface IGameWorldController
    {
		event ClickableEventHandler HomeButtonClicked;
        event ClickableEventHandler DoneButtonClicked;
        event DraggableEventHandler BlurtDragged;
        event DraggableEventHandler LeverDragged;
        event ClickableEventHandler LeverClicked;
        event BlurtStateChangedHandler BlurtStateChanged;

        /// <summary>
        /// Returns a promise for callers to chain on; besides the world data it needs the scene,
        /// the content set and a colour blacklist.
        /// </summary>
        IPromise Setup(Transform transform, GameWorldData data, IScene scene, IContentSetPayload contentSet, string[] colorsBlacklist);

        IHelpingHandService HelpingHand { set; get; }

        BasicGameplaySettings Settings { set; get; }

        IPinballMachineController PinballMachine { get; }

        void MoveBlurtToScreenPosProjectedOnDefaultPlane(IBlurtController blurt, Vector2 screenPosition);

        void CancelHelpingHandMovement();

        void ShowMainArea();

        void ShowLevelEndArea();

        Camera MainCamera { get; }

        /// <summary>
        /// Read by PinballMachineController.AnswerChanged, which asks it for the boss or non-boss
        /// answer configuration.
        /// </summary>
        SlimeTimeGameplayControllerBase SlimeTimeGameplayControllerBase { get; set; }

        void Pause();

        void Resume();

        Transform BlurtDragZDummy { get; }

        Transform LeftBlurtCollider { get; }

        Transform RightBlurtCollider { get; }

        Transform SceneTransform { get; }

        void SetGameplayBlurtsToAcceptInput(bool acceptingInput);

        void TestSetGameplayBlurtsToLocators(Transform[] listOTransforms);

        void TestSetGameplayBlurtsDropTargets();

        IBlurtController[] GamePlayBlurts { get; }

        void SetMainCameraZoomedIn(bool toZoom);

        IBlurtController FindCurrentRoundTargetBlurt();

        /// <summary>
        /// Settable list that PinballMachineController.ChainedBlurtsReciteWords recites in order,
        /// skipping null entries.
        /// </summary>
        List<IBlurtController> ChainedBlurts { set; get; }

        void SetCameraChimePan(bool start);

        void ResetBlurtsTappedOnceFlag();
        void CameraSetSlimePan(bool start);
        void CameraToLaunch();
        void CameraLaunch();

        void RunCameraIntro();
        void RunCameraOutro();
        void RunCameraOutroFail();
        Transform WorldControllerTransform { get; }
        GameObject RobotRoot { get; }
    }
}
