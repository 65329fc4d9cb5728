/*
 * Declares the bird house controller. SetupHouse builds it from a content set and returns a
 * promise, and callers wire pendulum, submit button and slider callbacks and toggle each part's
 * interactivity. It also resets the slider, plays the morph effect, and is disposed at the end.
 */
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.Promises.V1.Interfaces;

using CYDAVIK.SpruceMVC.Interfaces;
using System;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.BirdHouse
{
	internal interface IBirdHouseController : IController<IBirdHouseView>
	{

		IPromise SetupHouse(IContentSetPayload contentSetPayload);
		void ToggleAllInteractivity(bool active);
		void TogglePendulumInteractivity(bool active);
		void SetupPendulumCallback(Action action);
		void ToggleSubmitButtonInteractivity(bool active);
		void SetupSubmitButtonCallback(Action action);
		/// <summary>
		/// Current zoneState of the submit button depending on its status
		/// </summary>
		bool IsSubmitButtonActive();


		void SetSliderInteractivityState(BirdhouseSliderInteractivityState state);
		void ToggleSliderGlow(bool active);
		/// <summary>
		/// dragAction receives a float value, while dragEndAction takes none.
		/// </summary>
		void SetupSliderDragCallbacks(Action<float> dragAction, Action dragEndAction);
		void SetupSliderClickCallback(Action clickAction);
		void ResetSliderPosition();
		void PlayTileMorphVfx();
		void SetupIsolationTrayTileEntryPositions();
		void Dispose();
	}
}
