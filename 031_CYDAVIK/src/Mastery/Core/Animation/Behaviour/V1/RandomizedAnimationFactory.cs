/*
 * Builds random-animation MVC controllers for an animator under a given GameObject. Setup stores
 * the behaviour data first. Create then matches each AnimatorStateMachine behaviour on the
 * animator to data entries by state name and builds one controller for each match, rooted at the
 * owner GameObject.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.Animation;
using CYDAVIK.Mastery.Reading.Shared.V1.Utilities;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Core.Animation.Behaviour.V1
{
	public class RandomizedAnimationFactory : IRandomizedAnimationFactory
	{
		[Inject]
		private IUnityMvcRequestFactory _unityMvcRequestFactory;
		[Inject]
		private IMvcFactory _mvcFactory;
		[Inject]
		private IUnityViewInjector _unityViewInjector;

		private RandomAnimBehaviorData[] _randomAnimBehaviorData;

		/// <summary>
		/// Must run before Create, which loops over this array without a null check.
		/// </summary>
		public void Setup(RandomAnimBehaviorData[] randomAnimBehaviorData)
		{
			_randomAnimBehaviorData = randomAnimBehaviorData;
		}

		public List<IRandomAnimationController> Create(GameObject ownerGo, string animatorPath)
		{
			List<IRandomAnimationController> controllers = new List<IRandomAnimationController>();
			// The animator is looked up under animatorPath, and the code after this assumes it was
			// found.
			Animator animator = ownerGo.transform.GetComponentInChild<Animator>(animatorPath, true);
			AnimatorStateMachine[] animatorStateMachines = animator.GetBehaviours<AnimatorStateMachine>();

			for (int i = 0; i < animatorStateMachines.Length; i++)
			{
				// Every matching pair gives a controller. Two data entries with the same state
				// name produce two controllers for one behaviour, and behaviours with no matching
				// entry produce none.
				for (int j = 0; j < _randomAnimBehaviorData.Length; j++)
				{
					if (_randomAnimBehaviorData[j].AnimationStateName == animatorStateMachines[i].StateName)
					{
						RandomAnimationModel randomAnimationCotroller1Model = new RandomAnimationModel(_unityViewInjector, _randomAnimBehaviorData[j], animatorStateMachines[i], animatorPath);

						var requestForController1 = _unityMvcRequestFactory.Create().WithRootGameObject(ownerGo).WithModel(randomAnimationCotroller1Model);
						var randomAnimationController = _mvcFactory.Create<IRandomAnimationController, IRandomAnimationModel, IRandomAnimationView>(requestForController1);
						controllers.Add(randomAnimationController);
					}
				}
			}
			// Empty when no state name matched.
			return controllers;
		}
	}
}
