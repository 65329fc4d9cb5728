/*
 * Declares the game world hub. It raises click and drag events for the pendulum, slider, buttons,
 * birds, ground and three slots, and owns the bird house, chickadee, score tree and cuckoo
 * controllers. It also drives camera moves, pause and the switch between main and level-end areas.
 * The cuckoo, score tree, word tile, tile and inactivity types each hold a WorldController
 * reference back to it, so it is the common point through which those parts reach one another.
 */
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.Mastery.Reading.WordBird.BirdHouse;
using CYDAVIK.Mastery.Reading.WordBird.Chickadee;
using CYDAVIK.Mastery.Reading.WordBird.Cuckoo;
using CYDAVIK.Mastery.Reading.WordBird.Gameplay;
using CYDAVIK.Mastery.Reading.WordBird.GameWorld.Data;
using CYDAVIK.Mastery.Reading.WordBird.ScoreTree;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.Mastery.Reading.HelpingHand.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBird.GameWorld
{
	internal interface IGameWorldController
	{
		event ClickableEventHandler HomeButtonClicked;
		event ClickableEventHandler DoneButtonClicked;
		event ClickableEventHandler PendulumClicked;
		event DraggableEventHandler PendulumDragged;
		event DraggableEventHandler SliderDragged;

		event ClickableEventHandler ChickadeeClicked;
		event ClickableEventHandler CuckooClicked;

		event ClickableEventHandler GroundClicked;
		event ClickableEventHandler Slot1Clicked;
		event ClickableEventHandler Slot2Clicked;
		event ClickableEventHandler Slot3Clicked;
		
		/// <summary>
		/// Takes the root transform, world data, scene and content set, and returns a promise that
		/// callers can wait on before using the world.
		/// </summary>
		IPromise Setup(Transform transform, GameWorldData data, IScene scene, IContentSetPayload contentSet);
		IHelpingHandService HelpingHand { get; }
		Gameplay.BasicGameplaySettings Settings { get; set; }
		IBirdHouseController BirdHouse { get; }
		IChickadeeController Chickadee { get; }
		IScoreTreeController ScoreTree { get; }
		ICuckooController Cuckoo { get; }
		void CancelHelpingHandMovement();
		void ShowMainArea();
		void ShowLevelEndArea();
		Transform ScoreCardScene { get; }
		Transform HubRoomLights { get; }
		Camera MainCamera { get; }
		void SetScoreCardSceneActive(bool isActive);
		void ResetCuckooPosition();
		void ShakeCamera();
		void CameraIn();
		void CameraOut();
		void CameraStartIntro();
		void CameraIntroPullOut();
		void SetScoreCameraPushedIn(bool isPushedIn);
		/// <summary>
		/// Settable, so the gameplay controller and the world can hold references to each other.
		/// </summary>
		WordBirdGameplayControllerBase WordBirdGameplayControllerBase { get; set; }
		void Pause();
		void Resume();
		bool SliderUsedAtLeastOnce { get; set; }
		void ShowReadOutLoudIcon(bool toEnable);
	}
}
