/*
 * Declares a letter or word tile as a game piece. It is set up with a phrase, camera and world,
 * moves by tweens, lerps, coroutines or animator triggers, and speaks phonemes. It tracks drop
 * targets and a home slot, and can be input-blocked, restricted to taps, or removed from the game.
 */
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Mastery.Reading.WordBird.GameWorld;
using CYDAVIK.Mastery.Reading.WordBird.Inactivity;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBird.WordTile
{
	internal interface IWordBirdTile : ITile
	{
		TileDropTarget CurrentTarget { get; set; }
		IGameWorldController WorldController { get; }

		void SetTargets(TileDropTarget[] targets);
		IPromise GoHome();
		void SetTrigger(TileTrigger trigger);
		void SetBool(TileBool name, bool isOn);
		void Reset();
		IPromise RunToPosition(Vector3 position, float delay);
		void Setup(string phrase, Camera cam, IGameWorldController worldController, bool usePhraseAsText = false, bool isBonusCard = false, bool generateAnimalLetters = true);
		void Destroy();
		void SetAnimatorFloat(string paramName, float value);
		IPromise ReturnToStart();
		bool OnlyAllowTapping { get; set; }
		/// <summary>
		/// Returns a bool; the flags choose elongated audio, animation only, a specific phoneme,
		/// and whether look-at and drag handling apply.
		/// </summary>
		bool PlayPhoneme(bool playElongated = false, bool justAnimate = false, string specificPhoneme = "", bool ignoreLookAt = false, bool fromDrag = false);
		bool InputBlocked { get; set; }
		void RemoveFromGame();
		bool RemovedFromGame { get; }
		void SetInactivityService(IWordBirdInactivityService gameInactivityService);
		void LerpToSpecificPosition(Vector3 toPosition, bool playClick = false, float speed = 15f, bool honorYandZ = false);
		/// <summary>
		/// Coroutine form of LerpToSpecificPosition with the same parameters and defaults, yielding
		/// floats for callers that run it themselves.
		/// </summary>
		System.Collections.Generic.IEnumerator<float> LerpToSpecificPositionCoroutine(Vector3 toPosition, bool playClick = false, float speed = 15f, bool honorYandZ = false);
		void SetMaterial(Material material);
		Vector3 ColliderXSizeHalf();
		Vector3 ColliderYSizeHalf();
		/// <summary>
		/// Nullable, so a tile may have no home slot.
		/// </summary>
		int? HomeSlot { get; }
		void KillSlideCoroutine();
		int Practice1SlotNum { get; }
		void KillJumpTween();
		bool JumpTweenActive { get; }
		bool IsLarge { get; }
		void DestroyAnimalLetters();
		void KillIdleBreaks();
		void ResetFace();
		void StopSpeaking();
		Transform CenterTransform { get; }
	}
}
