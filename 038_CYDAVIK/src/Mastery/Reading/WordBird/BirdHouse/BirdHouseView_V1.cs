/*
 * Declares the bird house view contract and the animation name enums that drive it. The view
 * exposes the scene objects the controller needs: the done button states, the pendulum,
 * spotlights, VFX, slider, collider objects and many locator Transforms. It takes animator
 * parameters as BirdHouseAnimationNames or SliderAnimationNames. Its snap-point lookup takes a
 * tile count and an arrangement string rather than a tile list.
 */
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Core;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using UnityEngine;
using UnityEngine.UI;

namespace CYDAVIK.Mastery.Reading.WordBird.BirdHouse
{
	internal interface IBirdHouseView : IView<IBirdHouseModel>
	{
		void SetTrigger( BirdHouseAnimationNames name );
		void SetBool( BirdHouseAnimationNames name, bool isOn );
		void SetFloat( BirdHouseAnimationNames name, float value );
		void SetInt( BirdHouseAnimationNames name, int value );
		void SetSliderTrigger( SliderAnimationNames name );
		void Reset();

		GameObject DoneButtonGo { get; }
		GameObject DoneButtonClickableGo { get; }
		GameObject DoneButtonOffGo { get; }
		GameObject PendulumGameObject { get; }
		GameObject[] Spotlights { get; }
		GameObject TileMorphVFX { get; }
		GameObject SliderAttractVFX { get; }

		Transform ChickeeLocator { get; }
		Transform CuckooLocator { get; }
		
		Transform TilePositionOneLocator { get; }
		Transform TilePositionTwoLocator { get; }
		Transform TilePositionThreeLocator { get; }
		Transform TilePositionFourLocator { get; }
		
		Transform SliderLeftExtreme { get; }
		Transform SliderRightExtreme { get; }
		
		GameObject SliderGameObject { get;}
		
		Transform WordTileLocatorOne { get; }
		Transform WordTileLocatorTwo { get; }
		Transform WordTileLocatorThree { get; }

		Transform GetTileDefaultPositionTransform( int index );
		/// <summary>
		/// Takes tilesInBox and tileArrangements as plain values, where the controller's matching
		/// overloads take an index and optionally a tile list.
		/// </summary>
		Transform GetWordTileSnapTransform( int index, int tilesInBox, string tileArrangements, bool getNormalTransform = false );
		
		Transform MyTransform { get; }
		
		Transform PendulumLocator { get; }
		Transform PendulumUpperRightLocator { get; }
		Transform DoneButtonLocator { get; }
		Transform LeftStartLocator { get; }
		Transform LeftToMidSmallLocator { get; }
		Transform LeftToMidMediumLocator { get; }
		Transform TileDragLocatorZ { get; }

		bool IsButtonEnabled { get; }

		void DisableBoxLight( int light );
		void EnableBoxLight( int light );

		void DisableAllBoxLights();
		void EnableAllBoxLights();

		void PlayTileMorphVFX();

		bool IsCurrentPendulumTag( string tag );
		string GetBirdHouseAnimString( BirdHouseAnimationNames animName );

		void SetTileAttractVFXEnabled( bool isEnabled );
        Transform GetSpotlightTransform( int index );
        GameObject GroundCollider { get;}
        GameObject[] SlotColliders { get;}
        /// <summary>
        /// Takes a separate highlight flag, which the controller's single-argument SetButtonEnabled
        /// does not expose.
        /// </summary>
        void SetButtonEnabled( bool toEnable, bool enableHighlight );
    }

	/// <summary>
	/// Values are numbered from 0 in declaration order, except the last two, which reuse the values
	/// of PendulumLeftTag and PendulumRightTag. If a name is produced with ToString, .NET does not
	/// specify which of two names sharing a value comes back.
	/// </summary>
	public enum BirdHouseAnimationNames
	{
		ResetTrigger, 
		BirdHouseIdleTrigger, 
		BirdHouseShakeTrigger, 
		PendulumIdleTrigger, 
		PendulumUpTrigger, 
		PendulumSwingTrigger, 
		HatchOpenFlag,
		ButtonDownTrigger, 
		ButtonUpTrigger, 
		DoorsOpenTrigger, 
		DoorsCloseTrigger, 
		SliderStartTrigger, 
		SliderFinishTrigger,
		PendulumRightTag,
		PendulumLeftTag,
		PendulumIdleTag,
		PendulumSwingLeftTag = PendulumLeftTag,
		PendulumSwingRightTag = PendulumRightTag
	}
	public enum SliderAnimationNames
	{
		PositionDefaultTrigger, 
		PositionAttractTrigger, 
		LightOnTrigger, 
		LightOffTrigger, 
		LightPulseTrigger 
	}
}
