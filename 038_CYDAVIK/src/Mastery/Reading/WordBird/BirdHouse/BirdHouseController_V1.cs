/*
 * Declares the contract between the bird house controller and the rest of the game. Animation
 * parameters are set through enum names. Player input arrives as clickable and draggable events
 * for the done button, pendulum, slider, ground and three slots. Scene positions come back as
 * Transforms, such as locators and tile snap points. Timed sequences like phoneme recital and
 * sound blending are returned as IEnumerator<float>, so the caller advances them step by step.
 * Tile placement is exposed through drop targets, Elkonin box helpers and tween methods, next to
 * the done button's enabled state and its replaceable update callback.
 */
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.WordBird.GameWorld;
using CYDAVIK.Mastery.Reading.WordBird.WordTile;
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBird.BirdHouse
{
	/// <summary>
	/// Shape of the callback held in DoneButtonActiveFunction; calling it with no argument passes
	/// kill as false.
	/// </summary>
	internal delegate void DoneButtonUpdateFunctionToCall( bool kill = false );

	/// <summary>
	/// Bound to IBirdHouseModel and IBirdHouseView through the generic IController parameters.
	/// </summary>
	internal interface IBirdHouseController : IController<IBirdHouseModel, IBirdHouseView>
	{
		void SetTrigger( BirdHouseAnimationNames name );
		void SetFloat( BirdHouseAnimationNames name, float value );
		void SetBool( BirdHouseAnimationNames name, bool isOn );
		void SetInt( BirdHouseAnimationNames name, int value );
		void Reset();
		IGameWorldController WorldController { get; set; }
		bool DoneButtonClickable { get; }

		event ClickableEventHandler DoneButtonClicked;
		event ClickableEventHandler PendulumClicked;
		event DraggableEventHandler PendulumDragged;
		event DraggableEventHandler SliderDragged;
		event ClickableEventHandler GroundClicked;

		event ClickableEventHandler Slot1Clicked;
		event ClickableEventHandler Slot2Clicked;
		event ClickableEventHandler Slot3Clicked;

		Transform GetTileDefaultPositionTransform( int index );
		/// <summary>
		/// Both overloads resolve a snap point for a tile index; the second also takes the tile
		/// list, and getNormalTransform defaults to false in both.
		/// </summary>
		Transform GetWordTileSnapTransform( int index, bool getNormalTransform = false );
		Transform GetWordTileSnapTransform( int index, List<WordBirdTile> tiles, bool getNormalTransform = false );
		Transform TileDragLocatorZ { get; }

        TileDropTarget[] AllDropTargets { get; }
		TileDropTarget[] GetCurrentRoundTileTargets();

		Transform ChickeeTransform { get; }
		Transform CuckooTransform { get; }

		string GetCombinedTileString();
		string[] GetCombinedTileStringArray();

		IEnumerator<float> RecitePhonemes( bool elongated = false, bool moveSlider = true );
		void ReleaseDropZones();
		Transform PendulumLocator { get; }
		Transform PendulumUpperRightLocator { get; }
		Transform DoneButtonLocator { get; }
		Transform SliderLocator { get; }
		Transform SliderLeftExtreme { get; }
		Transform SliderRightExtreme { get; }
		Transform LeftStartLocator { get; }
		Transform LeftToMidSmallLocator { get; }
		Transform LeftToMidMediumLocator { get; }
		
		/// <summary>
		/// A settable delegate of type DoneButtonUpdateFunctionToCall, so any holder of the
		/// interface can swap the done button callback.
		/// </summary>
		DoneButtonUpdateFunctionToCall DoneButtonActiveFunction { get; set; }
		bool DoneButtonEnabled { get; }
		void SetButtonEnabled( bool toEnable );
		void UpdateDoneButton();

		IEnumerator<float> SoundBlending();
		IEnumerator<float> LongSoundBlending();
		IEnumerator<float> ShortSoundBlending();
		TileDropTarget[] GetTargetTileDropTarget( int position );
        TileDropTarget GetSingleTargetTileDropTarget( int position );

        void SetTileDropTargetColliders( );
		void ReturnElkoninBoxTilesBackToHome();
		bool ExitWATiles();

		void DisableBoxLight( int light );
		void EnableBoxLight( int light );
		void DisableAllBoxLights();
		void EnableAllBoxLights();
		void PlayTileMorphVFX();
		bool IsCurrentPendulumTag( string tag );
		string GetBirdHouseAnimString( BirdHouseAnimationNames animName );

		IEnumerator<float> OpenAndCloseHatch();

		GameObject GetAnimalLetter( string letter );
		bool HaveNeededNumberOfTiles();
		IEnumerator<float> AutomaticTileSlidingSequence();
		void TweenElkoninTilesBackToSlots();
		void SetTileAttractVFXEnabled( bool isEnabled );
		/// <summary>
		/// When the caller omits them, fireEvent defaults to true and targetSlot to -1.
		/// </summary>
		void AnswerChanged( AnswerChangeEvent.EventType eventType, string tileText, bool fireEvent = true, int targetSlot = -1);
		void TweenTilesToSpecialLocators( List<WordBirdTile> tiles );
		void TweenTilesToSpecialLocators();
		void ResetSpotLightPositions();

		void Pause();
		void Resume();
		void SetActive( bool isActive );

		IEnumerator<float> SliderLerpToEnd( Vector3 toPosition, float timeToTake );
		void UpdateSpotlightsToCurrentTilePositions();

		void MakeElkoninBoxTilesLookAt( Transform toLookAt, WordBirdTile exceptThisTile );
		Transform FindNextElkoninBoxTransform( WordBirdTile notThisTile );

		void SetSliderTrigger( SliderAnimationNames name );
	}
}
