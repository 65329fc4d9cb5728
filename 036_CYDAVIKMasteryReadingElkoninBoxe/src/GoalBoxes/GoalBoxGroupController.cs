/*
 * Coordinates a row of goal boxes: it places blurts with a drop sound and a jump, removes them,
 * reports which box holds which blurt, and shows visual effects per box. Setup must run before any
 * effect call, because it creates the three-slot instance arrays for each effect type. SetVfx
 * supplies each type's prefab, which PlayVfx clones lazily for each box and reactivates on later
 * calls.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Blurts;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay.SFX;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GoalBoxes
{
	internal class GoalBoxGroupController : IGoalBoxGroupController
	{
		[Inject] private ILogService _logService;
		[Inject] private IWaitPromiseService _waitPromiseService;
		[Inject] private IGameAudioService _gameAudioService;
		
		public IGoalBoxController[] Goals { get; set; }
		
		private readonly Dictionary<GoalBoxVfxType, GameObject> _vfxPrefabs = new Dictionary<GoalBoxVfxType, GameObject>();
		/// <summary>
		/// Per effect type, one cached instance slot per goal index, filled lazily by PlayVfx; the
		/// stop methods deactivate these instances but keep them.
		/// </summary>
		private readonly Dictionary<GoalBoxVfxType, GameObject[]> _instantiatedVfxGos = new Dictionary<GoalBoxVfxType, GameObject[]>();
		
		private SFXKeys _sfxKeys;

		public void Setup(SFXKeys sfxKeys)
		{
			_sfxKeys = sfxKeys;
			
			foreach (var value in EnumUtilities.EnumerateValues<GoalBoxVfxType>())
			{
				// Fixed at three slots, so PlayVfx accepts only goal indices 0 to 2.
				_instantiatedVfxGos[value] = new GameObject[3];
			}
		}
		
		public IBlurtController[] GetBlurtPlacedStates()
		{
			// The result lines up with Goals by index and empty boxes stay null, e.g. three goals
			// with a blurt only in the middle give [null, blurt, null].
			var placedStates = new IBlurtController[Goals.Length];

			for (var i = 0; i < Goals.Length; i++)
			{
				var hasBlurt = Goals[i].IsBlurtContained();

				if (hasBlurt.Key)
				{
					placedStates[i] = hasBlurt.Value;
				}
			}
			
			return placedStates;
		}

		public bool TryPlaceBlurtAtGoal(IBlurtController blurt, int index, float jumpStrength, out IBlurtController blurtToRemove, out IPromise lerpPromise, bool forceRemove = false)
		{
			var goal = Goals[index];
			// The goal decides whether placement succeeds and may hand back a displaced blurt for
			// the caller to handle; forceRemove is passed through unchanged.
			var didPlaceSuccessfully = goal.TryPlaceBlurt(blurt, out blurtToRemove, forceRemove);

			if (didPlaceSuccessfully)
			{
				lerpPromise = LerpBlurtToGoal(blurt, goal, jumpStrength);
				return didPlaceSuccessfully;
			}

			// Failure still yields a promise that is already failed, so callers chaining on
			// lerpPromise get a rejection instead of null.
			lerpPromise = Promise.Failed(new Exception("Blurt could not be placed at goal!"));
			_logService.Warn("Blurt could not be placed at goal!");
			return didPlaceSuccessfully;
		}

		private IPromise LerpBlurtToGoal(IBlurtController blurt, IGoalBoxController goalBox, float jumpStrength)
		{
			_gameAudioService.Play(_sfxKeys.DropElkoninBox);

			// Jump and rotation share this duration, so the blurt lands and finishes turning at
			// the same moment.
			var duration = .45f;
			
			return PromiseUtilities.All(new IPromise[]
			{
				blurt.PlayExpression(BlurtExpression.NormalJump),
				blurt.JumpToTarget(goalBox.SnapPosition, jumpStrength, duration),
				blurt.RotateToValue(goalBox.SnapRotation, duration)
			});
		}

		public bool RemoveBlurtFromAnyGoal(IBlurtController blurt)
		{
			for (var i = 0; i < Goals.Length; i++)
			{
				var isContained = Goals[i].IsBlurtContained();
				// Interface == compares references, so only this exact blurt instance matches.
				if (isContained.Key && isContained.Value == blurt)
				{
					// If removal returns null, the scan moves on to later goals; the first
					// successful removal ends it.
					if (Goals[i].TryRemoveBlurt() != null)
					{
						return true;
					}
				}
			}

			return false;
		}

		public void SetVfx(GoalBoxVfxType type, GameObject vfxGo)
		{
			_vfxPrefabs[type] = vfxGo;
			vfxGo.SetActive(false);
		}

		public IPromise PlayVfx(int[] goalIndices, GoalBoxVfxType type)
		{
			var promises = new IPromise[goalIndices.Length];
			
			for (var i = 0; i < goalIndices.Length; i++)
			{
				var index = goalIndices[i];
				
				var goal = Goals[index];
			
				var vfx = _instantiatedVfxGos[type][index];

				// The first play for this type and box clones the prefab at the box's root
				// position, and later plays reuse that clone, so a prefab swapped in by SetVfx
				// afterwards leaves existing instances unchanged.
				if (vfx == null)
				{
					vfx = UnityEngine.Object.Instantiate<GameObject>(_vfxPrefabs[type]);
					vfx.SetActive(false);
					vfx.transform.position = goal.RootPosition;
					_instantiatedVfxGos[type][index] = vfx;
				}

				vfx.SetActive(true);
			
				// Each box gets its own 0.25 s wait, and the combined promise settles when all of
				// them do; the effects stay active until a stop call.
				promises[i] = _waitPromiseService.Run(0.25f, GameResources.CoroutineTag);
			}

			return PromiseUtilities.All(promises);
		}

		public void StopAllVfx()
		{
			foreach (var valuePair in _instantiatedVfxGos)
			{
				foreach (var vfx in valuePair.Value)
				{
					if (vfx != null)
					{
						vfx.SetActive(false);
					}
				}
			}
		}
		
		public void StopVfx(GoalBoxVfxType vfxType)
		{
			var gameObjects = _instantiatedVfxGos[vfxType];

			if (gameObjects == null || gameObjects.Length == 0)
			{
				return;
			}
			
			foreach (var vfx in gameObjects)
			{
				if (vfx != null)
				{
					vfx.SetActive(false);
				}
			}
		}
	}
}
