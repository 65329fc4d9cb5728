/*
 * Drives the visuals of a pinball-style slime machine. It finds scene child objects from path
 * strings in the model's view data, then gives callers, through IPinballMachineView, animator
 * parameters, locator transforms, particle effects, attract lights and a row of sun-ray meter
 * lights. OnReady must run first to cache the objects; SetupSunAndLights then sizes the meter for
 * the current level, and SetupFlippers picks the flipper set and its attract lights. The light
 * shows and attract methods depend on both. Timed effects run as float-yielding coroutines on the
 * injected coroutine service, grouped by string tags so a later call can kill earlier ones, and
 * every light show shares the earned-ray count in _sunBeamCounter.
 */
using UnityEngine;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Mastery.Reading.SlimeTime.GameWorld;
using CYDAVIK.Promises.V1.Interfaces;
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.SlimeTime.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.SlimeTime.PlayerData;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;

namespace CYDAVIK.Mastery.Reading.SlimeTime.PinballMachine
{
	/// <summary>
	/// View over IPinballMachineModel; the model is read here only for ViewData, which holds the
	/// child paths, animator parameter names and string formats used throughout.
	/// </summary>
	internal class PinballMachineView : View<IPinballMachineModel>, IPinballMachineView
	{
		#region private vars
		/// <summary>
		/// Per-beam material instances from each glow object's outer-glow renderer, indexed like
		/// _sunBeamGlow; LightExtraBright changes their tint so an earned beam can be shown
		/// brighter without toggling its objects.
		/// </summary>
		private Material[] _lightMaterial;
		private Material[] _lightFillMaterial;
		/// <summary>
		/// Mirrors the animator bool set in SetButtonEnabled so callers can read the state back
		/// through IsButtonEnabled.
		/// </summary>
		private bool _isButtonEnabled;
		/// <summary>
		/// Meter length for the level (10, 8 or 6), set by SetupSunAndLights; it stays 0 until that
		/// runs.
		/// </summary>
		private int _maxLights;
		/// <summary>
		/// Number of sun rays earned so far; beams with an index below it are the lit ones.
		/// AddSunRayCoroutine and JustAddSunRay add one, AddSunRayBoss adds two, and no shown code
		/// lowers it.
		/// </summary>
		private int _sunBeamCounter;
		private Material _doneButtonOnMat;
		/// <summary>
		/// Half-transparent white used as the normal tint of a lit beam; LightExtraBright swaps it
		/// for opaque white.
		/// </summary>
		private static Color HalfWhite = new Color(1f, 1f, 1f, 0.5f);
		/// <summary>
		/// Each beam has an off object and a glow object under the meter, kept at matching indices
		/// in these two arrays; the shows usually keep them opposite, one active and the other
		/// hidden. Both arrays get _maxLights entries.
		/// </summary>
		private Transform[] _sunBeamGlow;
		private Transform[] _sunBeamOff;
		private GameObject _slimePoolSplash;
		private ParticleSystem _slimePoolSplashParticles;
		private GameObject _slimeGush;
		private ParticleSystem _slimeGushParticles;
		private GameObject _slimeDetach;
		private ParticleSystem _slimeDetachParticles;
		private GameObject _slimeSplash;
		private ParticleSystem _slimeSplashParticles;
		private Animator _animator;
		private Animator _slimeAnimator;
		/// <summary>
		/// Filled by the injection framework rather than by OnReady; every child lookup in this
		/// class searches below it.
		/// </summary>
		[InjectReference] private Transform _transform;
		private PinballMachineViewData _viewData;
		private GameObject _robotRoot;
		/// <summary>
		/// Assigned only when the robot blurt root path finds an object, so it can stay null.
		/// </summary>
		private Transform _outroBlurtRoot;
		private Transform _sunLocator;
		private Animator _puddleAnimator1;
		private Animator _puddleAnimator2;
		private Animator _puddleAnimator3;
		#endregion


		#region Inject Variables
		[Inject] protected IGameCoroutineService GameCoroutineService { get; private set; }
		[Inject] protected IPlayerDataService PlayerDataService { get; private set; }
		[Inject] protected IGameAudioService GameAudioService { get; private set; }
		#endregion

		#region IPinballMachineView Variables
		public IGameWorldController WorldController { get; set; }
		public bool IsButtonEnabled => _isButtonEnabled;
		
		/// <summary>
		/// Tints the glow material of beam index with opaque white when on and half-alpha white
		/// when off. It changes only brightness, so the beam's off and glow objects keep whatever
		/// state they had. It needs _lightMaterial from SetupSunAndLights.
		/// </summary>
		public void LightExtraBright(int index, bool on)
		{
			_lightMaterial[index].SetColor("_TintColor", on ? Color.white : HalfWhite);
		}

		public int TotalSunrays => _sunBeamCounter;
		public GameObject GameObject { get; private set; }
		public Transform MyTransform => _transform;
		public GameObject RobotRoot => _robotRoot;
		public Transform OutroBlurtRoot => _outroBlurtRoot;
		/// <summary>
		/// Read from view data on each access, so it works only after OnReady has set _viewData.
		/// </summary>
		public AnimatedTextureSetupData RobotFaceSetUpData => _viewData.RobotAnimatedTextureSetupData;
		public Transform LeverTransform
		{
			get;
			private set;
		}

		public Transform DoneButtonTransform
		{
			get;
			private set;
		}
		public Transform DoneButtonLocator
		{
			get;
			private set;
		}

		#region private view pinball  vars

		private Transform BlurtShelfLocator1
		{
			get;
			set;
		}

		private Transform BlurtShelfLocator2
		{
			get;
			set;
		}

		private Transform BlurtShelfLocator3
		{
			get;
			set;
		}

		private Transform BlurtDunkShelfLocator
		{
			get;
			set;
		}

		private Transform BlurtTriggerLocator1
		{
			get;
			set;
		}

		private Transform BlurtTriggerLocator2
		{
			get;
			set;
		}

		private Transform BlurtTriggerLocator3
		{
			get;
			set;
		}

		private Transform BlurtTriggerLocator4
		{
			get;
			set;
		}

		private Transform BossBlurtTriggerLocator1
		{
			get;
			set;
		}

		private Transform BossBlurtTriggerLocator2
		{
			get;
			set;
		}

		private Transform BossBlurtTriggerLocator3
		{
			get;
			set;
		}

		private Transform BossBlurtTriggerLocator4
		{
			get;
			set;
		}

		private Transform BlurtTubeLocator1
		{
			get;
			set;
		}

		private Transform BlurtTubeLocator2
		{
			get;
			set;
		}


		private Transform BlurtTubeLocator3
		{
			get;
			set;
		}

		private Transform BlurtTubeLocator4
		{
			get;
			set;
		}

		private Transform BlurtTubeLocator5
		{
			get;
			set;
		}

		private Transform BlurtDoorLocator1
		{
			get;
			set;
		}

		private Transform BlurtDoorLocator2
		{
			get;
			set;
		}


		private Transform BlurtDoorLocator3
		{
			get;
			set;
		}

		private Transform BlurtDoorLocator4
		{
			get;
			set;
		}

		private Transform BlurtDoorLocator5
		{
			get;
			set;
		}
		private GameObject LeftShelfAttract
		{
			get;
			set;
		}
		private GameObject RightShelfAttract
		{
			get;
			set;
		}
		private GameObject LeftFlipperAttract
		{
			get;
			set;
		}
		private GameObject RightFlipperAttract
		{
			get;
			set;
		}
		private GameObject SlimeSeatAttract
		{
			get;
			set;
		}
		private Transform LeftFlipperLocator
		{
			get;
			set;
		}
		private Transform RightFlipperLocator
		{
			get;
			set;
		}
		private Transform SlimeSeatLocator
		{
			get;
			set;
		}
		private Transform SlimePoolLocator
		{
			get;
			set;
		}

		/// <summary>
		/// These return the flipper and slime seat locators found in OnReady.
		/// </summary>
		public Transform GetLeftFlipperTransform => LeftFlipperLocator;
		public Transform GetRightFlipperTransform => RightFlipperLocator;
		public Transform GetSlimeFlipperTransform => SlimeSeatLocator;

		#endregion

		public Animator RobotAnimator { get; private set; }
		public Transform RobotLocator { get; private set; }
		public Transform RobotLocatorIntro { get; private set; }
		public GameObject IntroOutro { get; private set; }
		public IBlurtController[] OutroBlurts { get; private set; }

		public Animator OutroSlime
		{
			get; private set;
		}

		#endregion

		public Transform GetSunLocator()
		{
			return _sunLocator;
		}

		/// <summary>
		/// Fires the reset trigger on all three puddle animators, numbered 1 to 3 as
		/// GetPuddleAnimator expects.
		/// </summary>
		public void ResetPuddles()
		{
			SetPuddleTrigger(PuddleAnimationNames.ResetTrigger, 1);
			SetPuddleTrigger(PuddleAnimationNames.ResetTrigger, 2);
			SetPuddleTrigger(PuddleAnimationNames.ResetTrigger, 3);
		}

		/// <summary>
		/// Runs a single lit beam along the level's meter three times, at 0.05 s per step. Each
		/// step lights beam i and turns off beam i-1; the extra step at i == maxSunBeams turns off
		/// the last beam, so the meter ends dark. A level-one game has 11 steps per pass, 33 steps
		/// or about 1.65 s in all. The beam count is picked from the level flags, not from
		/// _maxLights, so it must match the meter SetupSunAndLights built.
		/// </summary>
		public IEnumerator<float> StartIntroLightShow()
		{
			var maxSunBeams = 0;

			if (PlayerDataService.IsLevelOneGame)
			{
				maxSunBeams = 10;
			}
			else if (PlayerDataService.IsLevelTwoGame)
			{
				maxSunBeams = 6;
			}
			else if (PlayerDataService.IsBossGame)
			{
				maxSunBeams = 8;
			}
			GameAudioService.Play(WorldController.Settings.SfxKeys.Slimetimechimelightshow);
			for (int j = 0; j < 3; j++)
			{
				for (int i = 0; i <= maxSunBeams; i++)
				{
					if (i < maxSunBeams)
					{
						var lastI = i - 1;

						_sunBeamOff[i].gameObject.SetActive(false);
						_sunBeamGlow[i].gameObject.SetActive(true);

						if (lastI >= 0)
						{
							_sunBeamOff[lastI].gameObject.SetActive(true);
							_sunBeamGlow[lastI].gameObject.SetActive(false);
						}
					}
					else
					{
						_sunBeamOff[maxSunBeams - 1].gameObject.SetActive(true);
						_sunBeamGlow[maxSunBeams - 1].gameObject.SetActive(false);
					}

					yield return GameCoroutineService.WaitForSeconds(0.05f);
				}
			}
		}


		/// <summary>
		/// Blinks only the earned beams, indices below _sunBeamCounter, in an alternating pattern:
		/// on even steps even beams show off and odd beams glow, and odd steps swap them. It runs
		/// 31 steps of 0.5 s, about 15.5 s; the last step is even, so it ends with odd beams
		/// glowing and even beams dark.
		/// </summary>
		public IEnumerator<float> StartOutroFailedLightShow()
		{
			for (int i = 0; i <= 30; i++)
			{
				var mantIndex = i % 2 == 0;

				for (int j = 0; j < _sunBeamCounter; j++)
				{
					if (j % 2 == 0)
					{
						_sunBeamOff[j].gameObject.SetActive(mantIndex);
						_sunBeamGlow[j].gameObject.SetActive(!mantIndex);
					}
					else
					{
						_sunBeamOff[j].gameObject.SetActive(!mantIndex);
						_sunBeamGlow[j].gameObject.SetActive(mantIndex);
					}
				}
				yield return GameCoroutineService.WaitForSeconds(0.5f);
			}
		}

		/// <summary>
		/// Boss version of the add-ray show, which earns two rays at once. Two chases run together
		/// for three passes at 0.05 s a step, one from beam 0 upward and one from the last beam
		/// downward. Earned beams are highlighted with LightExtraBright instead of being toggled,
		/// so they stay lit. In the third pass each chase stops beside the earned block, leaving
		/// the next two beams glowing. Then beams 0 to _sunBeamCounter + 1 flash six times and the
		/// count rises by two.
		/// </summary>
		public IEnumerator<float> AddSunRayBoss()
		{
			var maxSunBeams = _maxLights;

			GameAudioService.Play(WorldController.Settings.SfxKeys.Slimetimechimelightshow);
			for (int k = 0; k < 3; k++)
			{
				for (int i = 0; i <= maxSunBeams; i++)
				{
					// Index of the downward chase: on an 8-beam meter, i = 0 gives 7 and i = 7
					// gives 0.
					var toSwitchOn = maxSunBeams - i - 1;

					if (i < maxSunBeams)
					{
						var lastI = i - 1;
						var lastToSwitchOn = toSwitchOn + 1;

						// Worked case, 8 beams with 2 earned: on the third pass the upward chase
						// runs only i = 0 to 2. Its last step lights beam 2 and dims beam 1, so
						// beam 2 is left glowing.
						if (k < 2 || (k == 2 && i <= _sunBeamCounter))
						{
							if (i < _sunBeamCounter)
							{
								LightExtraBright(i, true);

								// turn off the old light...
								if (lastI >= 0)
								{
									LightExtraBright(lastI, false);
								}
							}
							else
							{
								_sunBeamOff[i].gameObject.SetActive(false);
								_sunBeamGlow[i].gameObject.SetActive(true);

								// turn off the old light...
								if (lastI >= 0)
								{
									if (lastI < _sunBeamCounter)
									{
										LightExtraBright(lastI, false);
									}
									else
									{
										_sunBeamOff[lastI].gameObject.SetActive(true);
										_sunBeamGlow[lastI].gameObject.SetActive(false);
									}
								}
							}
						}

						// Same case: the downward chase goes on while toSwitchOn is above 2. It
						// ends at i = 4 with beam 3 lit and beam 4 turned off, leaving beam 3
						// glowing beside beam 2.
						if (k < 2 || (k == 2 && toSwitchOn > _sunBeamCounter))
						{
							if (toSwitchOn < _sunBeamCounter)
							{
								LightExtraBright(toSwitchOn, true);
								LightExtraBright(lastToSwitchOn, false);
							}
							else
							{
								_sunBeamOff[toSwitchOn].gameObject.SetActive(false);
								_sunBeamGlow[toSwitchOn].gameObject.SetActive(true);

								if (lastToSwitchOn < _maxLights)
								{
									if (lastToSwitchOn < _sunBeamCounter)
									{
										LightExtraBright(lastToSwitchOn, false);
									}
									else
									{
										_sunBeamOff[lastToSwitchOn].gameObject.SetActive(true);
										_sunBeamGlow[lastToSwitchOn].gameObject.SetActive(false);
									}
								}
							}
						}
					}
					else
					{
						// The extra step of the first two passes clears where both chases ended,
						// the last beam for the upward one and beam 0 for the downward one. An
						// earned beam there is only dimmed back to the normal tint, not switched
						// off.
						if (k < 2)
						{
							if (_sunBeamCounter == maxSunBeams)
							{
								LightExtraBright(maxSunBeams - 1, false);
							}
							else
							{
								_sunBeamOff[maxSunBeams - 1].gameObject.SetActive(true);
								_sunBeamGlow[maxSunBeams - 1].gameObject.SetActive(false);
							}

							if (_sunBeamCounter > 0)
							{
								LightExtraBright(0, false);
							}
							else
							{
								_sunBeamOff[0].gameObject.SetActive(true);
								_sunBeamGlow[0].gameObject.SetActive(false);
							}
						}
					}

					yield return GameCoroutineService.WaitForSeconds(0.05f);
				}
			}


			yield return GameCoroutineService.WaitForSeconds(0.175f);

			// Six 0.175 s flashes over beams 0 to _sunBeamCounter + 1, the old rays plus the two
			// new ones. The last step is odd, so all of them finish glowing before the count is
			// raised.
			for (int i = 0; i <= 5; i++)
			{
				for (int j = 0; j <= _sunBeamCounter + 1; j++)
				{
					_sunBeamOff[j].gameObject.SetActive(i % 2 == 0);
					_sunBeamGlow[j].gameObject.SetActive(!(i % 2 == 0));
				}
				yield return GameCoroutineService.WaitForSeconds(0.175f);
			}

			_sunBeamCounter = _sunBeamCounter + 2;
		}

		/// <summary>
		/// Keeps the off and glow objects of one beam opposite to each other.
		/// </summary>
		private void TurnSunRayActive(int index, bool active)
		{
			_sunBeamOff[index].gameObject.SetActive(!active);
			_sunBeamGlow[index].gameObject.SetActive(active);
		}

		/// <summary>
		/// Starts an attract light by type: Telephone and Flash run the blinking show, TurnOn runs
		/// a single on/off, and any other type does nothing. A turnOffAfter value starts a separate
		/// timer. For Telephone and Flash it counts from the call; for TurnOn the delay is added,
		/// so delay 2 and turnOffAfter 3 turn the light off at 5 s. Flipper lights come from
		/// GetAttractObject and exist only after SetupFlippers.
		/// </summary>
		public void TurnAttractOn(LightAttracts lightToTurnOn, float? delay, float? turnOffAfter, bool leaveOn, LightAttractTypes attractType)
		{
			var attractLight = GetAttractObject(lightToTurnOn);


			if (attractType == LightAttractTypes.Telephone || attractType == LightAttractTypes.Flash)
			{
				GameCoroutineService.Run(StartAttractShow(attractLight, delay, leaveOn), "ST_LightAttract");
				if (turnOffAfter.HasValue)
				{
					GameCoroutineService.Run(TurnLightOffAfterDelay(GetAttractObject(lightToTurnOn), turnOffAfter), "ST_LightAttract");
				}
			}
			else if (attractType == LightAttractTypes.TurnOn)
			{
				GameCoroutineService.Run(StartAttractFlash(attractLight, delay, leaveOn), "ST_LightAttractFlash");
				if (turnOffAfter.HasValue)
				{
					var finalDelay = delay.HasValue ? delay.Value : 0f;
					GameCoroutineService.Run(TurnLightOffAfterDelay(GetAttractObject(lightToTurnOn), turnOffAfter + finalDelay), "ST_LightAttract");
				}
			}
		}

		/// <summary>
		/// Hides the light at once; it does not kill coroutines already started for that light, and
		/// those may still change it afterwards.
		/// </summary>
		public void TurnAttractOff(LightAttracts lightToTurnOff)
		{
			var attractLight = GetAttractObject(lightToTurnOff);

			attractLight.SetActive(false);
		}


		/// <summary>
		/// Waits the optional delay and shows the light; unless leaveOn is set, it hides the light
		/// again 1 s later.
		/// </summary>
		private IEnumerator<float> StartAttractFlash(GameObject light, float? waitDelay, bool leaveOn)
		{
			if (waitDelay.HasValue)
			{
				yield return GameCoroutineService.WaitForSeconds(waitDelay.Value);
			}

			light.SetActive(true);
			
			if (!leaveOn)
			{
				yield return GameCoroutineService.WaitForSeconds(1f);
				light.SetActive(false);
			}
		}

		/// <summary>
		/// After the optional delay, blinks the light in two rounds of three on/off cycles at 0.125
		/// s per step, with a 0.75 s pause after the first round, about 2.25 s in all. Each round
		/// ends on an off step, so the light finishes hidden unless leaveOn switches it back on.
		/// </summary>
		private IEnumerator<float> StartAttractShow(GameObject light, float? waitDelay, bool leaveOn)
		{
			if (waitDelay.HasValue)
			{
				yield return GameCoroutineService.WaitForSeconds(waitDelay.Value);
			}

			for (int attracCount = 0; attracCount < 2; attracCount++)
			{
				for (int i = 0; i < 6; i++)
				{
					light.SetActive(i % 2 == 0);
					yield return GameCoroutineService.WaitForSeconds(0.125f);
				}

				if (attracCount == 0)
				{
					yield return GameCoroutineService.WaitForSeconds(0.75f);
				}
			}

			if (leaveOn)
			{
				light.SetActive(true);
			}
		}

		/// <summary>
		/// SlimeSeat and Dunk share one light, and any other value gives null. The flipper entries
		/// stay null until SetupFlippers assigns them.
		/// </summary>
		private GameObject GetAttractObject(LightAttracts lightToGet)
		{
			switch (lightToGet)
			{
				case LightAttracts.FlipperLeft:
					return LeftFlipperAttract;
				case LightAttracts.FlipperRight:
					return RightFlipperAttract;
				case LightAttracts.ShelfLeft:
					return LeftShelfAttract;
				case LightAttracts.ShelfRight:
					return RightShelfAttract;
				case LightAttracts.SlimeSeat:
				case LightAttracts.Dunk:
					return SlimeSeatAttract;
				default:
					return null;
			}
		}

		/// <summary>
		/// Callers pass a turn-off time only when it has a value, which the .Value read relies on.
		/// </summary>
		private IEnumerator<float> TurnLightOffAfterDelay(GameObject light, float? delay)
		{
			yield return GameCoroutineService.WaitForSeconds(delay.Value);

			light.SetActive(false);
		}

		/// <summary>
		/// Kills the coroutines under the two attract tags, then hides the five attract lights. The
		/// flipper lights come from SetupFlippers, so it must have run first.
		/// </summary>
		public void TurnAllAttractsOff()
		{
			GameCoroutineService.KillAll("ST_LightAttract");
			GameCoroutineService.KillAll("ST_DelayedFlipperAttract");
			GetAttractObject(LightAttracts.FlipperLeft).SetActive(false);
			GetAttractObject(LightAttracts.FlipperRight).SetActive(false);
			GetAttractObject(LightAttracts.ShelfLeft).SetActive(false);
			GetAttractObject(LightAttracts.ShelfRight).SetActive(false);
			GetAttractObject(LightAttracts.SlimeSeat).SetActive(false);
		}

		/// <summary>
		/// Killing coroutines under the tag first ends any disable timer left from an earlier call,
		/// so the effect stays active for one full particle duration counted from the latest call.
		/// The splash, detach and dunk effects below follow the same pattern with their own tags.
		/// </summary>
		public void PlaySlimeGushFX()
		{
			GameCoroutineService.KillAll("ST_SlimeGush");
			_slimeGush.SetActive(true);
			GameCoroutineService.Run(DisableSlimeGush(_slimeGushParticles.main.duration), "ST_SlimeGush");
		}

		private IEnumerator<float> DisableSlimeGush(float timeToWait)
		{
			yield return GameCoroutineService.WaitForSeconds(timeToWait);
			_slimeGush.SetActive(false);
		}

		public void PlaySlimeSplashFX()
		{
			GameCoroutineService.KillAll("ST_SlimeSplash");
			_slimeSplash.SetActive(true);
			GameCoroutineService.Run(DisableSlimeSplash(_slimeSplashParticles.main.duration), "ST_SlimeSplash");
		}

		private IEnumerator<float> DisableSlimeSplash(float timeToWait)
		{
			yield return GameCoroutineService.WaitForSeconds(timeToWait);
			_slimeSplash.SetActive(false);
		}

		public void PlaySlimeDetachFX()
		{
			GameCoroutineService.KillAll("ST_SlimeDetach");
			_slimeDetach.SetActive(true);
			GameCoroutineService.Run(DisableSlimeDetach(_slimeDetachParticles.main.duration), "ST_SlimeDetach");
		}

		private IEnumerator<float> DisableSlimeDetach(float timeToWait)
		{
			yield return GameCoroutineService.WaitForSeconds(timeToWait);
			_slimeDetach.SetActive(false);
		}

		/// <summary>
		/// Besides showing the particle object, fires the machine animator's small pool splash
		/// trigger.
		/// </summary>
		public void PlayDunkSplashFX()
		{
			GameCoroutineService.KillAll("ST_DunkSplash");
			_slimePoolSplash.SetActive(true);
			SetTrigger(PinballMachineAnimationNames.PoolSmallSplash);
			GameCoroutineService.Run(DisableDunkSplash(_slimePoolSplashParticles.main.duration), "ST_DunkSplash");
		}

		private IEnumerator<float> DisableDunkSplash(float timeToWait)
		{
			yield return GameCoroutineService.WaitForSeconds(timeToWait);
			_slimePoolSplash.SetActive(false);
		}

		#region IPinballMachine stuff...

		/// <summary>
		/// Adds one ray with its animated show, but does nothing once the count equals the meter
		/// length, because _sunBeamCounter is used as an index into _sunBeamOff.
		/// </summary>
		public IEnumerator<float> AddSunRay()
		{
			if (_sunBeamCounter < _sunBeamOff.Length)
			{
				yield return GameCoroutineService.WaitUntilDone(AddSunRayCoroutine());
			}
		}

		/// <summary>
		/// Animates earning one ray, then increments _sunBeamCounter. Outside the first tutorial
		/// round it chases a light along the meter three times and keeps earned beams lit by
		/// highlighting them. The third pass stops at index _sunBeamCounter, so the new beam stays
		/// glowing, and then beams 0 to _sunBeamCounter flash six times. In the first tutorial
		/// round it only lights the next beam.
		/// </summary>
		private IEnumerator<float> AddSunRayCoroutine()
		{
			var maxSunBeams = 0;

			if (PlayerDataService.IsLevelOneGame)
			{
				maxSunBeams = 10;
			}
			else if (PlayerDataService.IsLevelTwoGame)
			{
				maxSunBeams = 6;
			}
			else if (PlayerDataService.IsBossGame)
			{
				maxSunBeams = 8;
			}

			// The animated chase plays unless this is round 0 of a tutorial.
			if (!PlayerDataService.IsTutorialRound || PlayerDataService.CurrentRoundIndex > 0)
			{
				GameAudioService.Play(WorldController.Settings.SfxKeys.Slimetimechimelightshow);
				for (int k = 0; k < 3; k++)
				{
					for (int i = 0; i <= maxSunBeams; i++)
					{
						// Worked case, 10 beams with 3 earned: the third pass runs i = 0 to 3 and
						// ends by lighting beam 3 and dimming beam 2. The later steps of that pass
						// are skipped without waiting.
						if (k != 2 || i <= _sunBeamCounter)
						{
							if (i < maxSunBeams)
							{
								var lastI = i - 1;

								if (i < _sunBeamCounter)
								{
									LightExtraBright(i, true);

									// turn off the old light...
									if (lastI >= 0)
									{
										LightExtraBright(lastI, false);
									}
								}
								else
								{
									_sunBeamOff[i].gameObject.SetActive(false);
									_sunBeamGlow[i].gameObject.SetActive(true);

									// turn off the old light...
									if (lastI >= 0)
									{
										if (lastI < _sunBeamCounter)
										{
											LightExtraBright(lastI, false);
										}
										else
										{
											_sunBeamOff[lastI].gameObject.SetActive(true);
											_sunBeamGlow[lastI].gameObject.SetActive(false);
										}
									}
								}
							}
							else
							{
								if (_sunBeamCounter == maxSunBeams)
								{
									LightExtraBright(maxSunBeams - 1, false);
								}
								else
								{
									_sunBeamOff[maxSunBeams - 1].gameObject.SetActive(true);
									_sunBeamGlow[maxSunBeams - 1].gameObject.SetActive(false);
								}
							}

							yield return GameCoroutineService.WaitForSeconds(0.05f);
						}
					}
				}

				yield return GameCoroutineService.WaitForSeconds(0.175f);

				// The last of the six 0.175 s steps is odd, so beams 0 up to the new one all
				// finish glowing.
				for (int i = 0; i <= 5; i++)
				{
					for (int j = 0; j <= _sunBeamCounter; j++)
					{
						_sunBeamOff[j].gameObject.SetActive(i % 2 == 0);
						_sunBeamGlow[j].gameObject.SetActive(!(i % 2 == 0));
					}
					yield return GameCoroutineService.WaitForSeconds(0.175f);
				}
			}
			else
			{
				// Tutorial first round: the next beam lights at once, with no sound or wait.
				_sunBeamOff[_sunBeamCounter].gameObject.SetActive(false);
				_sunBeamGlow[_sunBeamCounter].gameObject.SetActive(true);
			}

			_sunBeamCounter++;
		}

		/// <summary>
		/// Lights the next beam and counts it with no animation or sound. It does not compare the
		/// count with the array length first, so callers must keep _sunBeamCounter below
		/// _maxLights.
		/// </summary>
		public void JustAddSunRay()
		{
			_sunBeamOff[_sunBeamCounter].gameObject.SetActive(false);
			_sunBeamGlow[_sunBeamCounter].gameObject.SetActive(true);

			_sunBeamCounter++;
		}

		/// <summary>
		/// Fixed demo of the meter that uses indices 0 to 9, so it needs the 10-beam level-one
		/// meter. Beams 1 to 9 light one by one with sound, all ten flash alternately, then blink
		/// together and end fully lit. Finally they go dark from 9 down to 1, leaving beam 0
		/// glowing. _sunBeamCounter is not changed.
		/// </summary>
		public IEnumerator<float> TutorialLightShow()
		{
			//add rays
			for (int i = 1; i <= 9; i++)
			{
				_sunBeamOff[i].gameObject.SetActive(false);
				_sunBeamGlow[i].gameObject.SetActive(true);

				// The sound index rises with the beam and then falls: beams 1 to 5 play 2 to 6,
				// and beams 6 to 9 play 5 down to 2.
				if (i <= 5)
					GameAudioService.Play(string.Format(WorldController.Settings.SfxKeys.Sunbeamformat,(i+1)));
				else
					GameAudioService.Play(string.Format(WorldController.Settings.SfxKeys.Sunbeamformat, (11 - i)));

				yield return GameCoroutineService.WaitForSeconds(0.35f);
			}

			yield return GameCoroutineService.WaitForSeconds(0.75f);

			//flash rays
			for (int i = 0; i <= 8; i++)
			{
				// Nine steps of 0.25 s; even steps show even beams off and odd beams glowing, and
				// odd steps swap them.
				var mantIndex = i % 2 == 0;

				var stop = 9;
				for (int j = 0; j <= stop; j++)
				{
					if (j % 2 == 0)
					{
						_sunBeamOff[j].gameObject.SetActive(mantIndex);
						_sunBeamGlow[j].gameObject.SetActive(!mantIndex);
					}
					else
					{
						_sunBeamOff[j].gameObject.SetActive(!mantIndex);
						_sunBeamGlow[j].gameObject.SetActive(mantIndex);
					}
				}
				yield return GameCoroutineService.WaitForSeconds(0.25f);
			}

			//remove rays
			for (int i = 0; i < 7; i++)
			{
				// Seven 0.25 s steps toggle all ten beams together, glowing on even steps; the
				// last step is even, so they end glowing.
				var mantIndex = i % 2 == 0;

				var stop = 9;
				for (int j = 0; j <= stop; j++)
				{
					_sunBeamOff[j].gameObject.SetActive(!mantIndex);
					_sunBeamGlow[j].gameObject.SetActive(mantIndex);
				}

				yield return GameCoroutineService.WaitForSeconds(0.25f);
			}

			for (int j = 0; j <= 9; j++)
			{
				_sunBeamOff[j].gameObject.SetActive(false);
				_sunBeamGlow[j].gameObject.SetActive(true);
			}

			yield return GameCoroutineService.WaitForSeconds(0.75f);

			// The loop stops at 1, so beam 0 keeps glowing.
			for (int i = 9; i >= 1; i--)
			{
				_sunBeamOff[i].gameObject.SetActive(true);
				_sunBeamGlow[i].gameObject.SetActive(false);

				yield return GameCoroutineService.WaitForSeconds(0.1f);
			}
		}

		/// <summary>
		/// Final show over the whole meter. Each beam is highlighted in turn with a
		/// rising-then-falling sound index (beam 0 plays 1, beam 5 plays 6, beam 9 plays 2). Then
		/// all beams flash alternately, blink together, and finish with every glow object active.
		/// The earned count is left as it is.
		/// </summary>
		public IEnumerator<float> OutroLightShow()
		{
			for (int i = 0; i < _maxLights; i++)
			{
				LightExtraBright(i, true);
				if (i <= 5)
					GameAudioService.Play(string.Format(WorldController.Settings.SfxKeys.Sunbeamformat, (i + 1)));
				else
					GameAudioService.Play(string.Format(WorldController.Settings.SfxKeys.Sunbeamformat, (11 - i)));

				yield return GameCoroutineService.WaitForSeconds(0.35f);
			}

			yield return GameCoroutineService.WaitForSeconds(0.75f);
			GameAudioService.Play(WorldController.Settings.SfxKeys.Allsunbeamsflash);

			//flash rays
			for (int i = 0; i <= 8; i++)
			{
				var mantIndex = i % 2 == 0;
				for (int j = 0; j < _maxLights; j++)
				{
					if (j % 2 == 0)
					{
						_sunBeamOff[j].gameObject.SetActive(mantIndex);
						_sunBeamGlow[j].gameObject.SetActive(!mantIndex);
					}
					else
					{
						_sunBeamOff[j].gameObject.SetActive(!mantIndex);
						_sunBeamGlow[j].gameObject.SetActive(mantIndex);
					}
				}
				yield return GameCoroutineService.WaitForSeconds(0.25f);
			}

			//remove rays
			for (int i = 0; i < 7; i++)
			{
				var mantIndex = i % 2 == 0;
				for (int j = 0; j < _maxLights; j++)
				{
					_sunBeamOff[j].gameObject.SetActive(!mantIndex);
					_sunBeamGlow[j].gameObject.SetActive(mantIndex);
				}
				yield return GameCoroutineService.WaitForSeconds(0.25f);
			}

			for (int j = 0; j < _maxLights; j++)
			{
				_sunBeamOff[j].gameObject.SetActive(false);
				_sunBeamGlow[j].gameObject.SetActive(true);
			}
		}


		#endregion



		/// <summary>
		/// Finds every child the view needs from view data paths and caches it; the other methods
		/// assume this has run. Each lookup passes true as the second argument of
		/// GetChildGameObject.
		/// </summary>
		public override void OnReady()
		{
			base.OnReady();

			//get the data reference
			_viewData = Model.ViewData;

			//setup the transform info
			_animator = _transform.GetChildGameObject(_viewData.AnimatorPath, true).GetComponent<Animator>();
			_slimeAnimator = _transform.GetChildGameObject(_viewData.Slimeanimatorpath, true).GetComponent<Animator>();
			GameObject = _transform.gameObject;

			LeverTransform = _transform.GetChildGameObject(_viewData.LeverPath, true).transform;
			DoneButtonTransform = _transform.GetChildGameObject(_viewData.DoneButtonPath, true).transform;
			DoneButtonLocator = _transform.GetChildGameObject(_viewData.DoneButtonLocator, true).transform;
			// Reading Renderer.material gives this renderer its own material instance, so
			// SetMaterialBlend changes only this button.
			_doneButtonOnMat = DoneButtonLocator.GetComponent<Renderer>().material;

			//BlurtTubeLocator
			BlurtTubeLocator1 = _transform.GetChildGameObject(_viewData.BlurtTubeLocator1, true).transform;
			BlurtTubeLocator2 = _transform.GetChildGameObject(_viewData.BlurtTubeLocator2, true).transform;
			BlurtTubeLocator3 = _transform.GetChildGameObject(_viewData.BlurtTubeLocator3, true).transform;
			BlurtTubeLocator4 = _transform.GetChildGameObject(_viewData.BlurtTubeLocator4, true).transform;
			BlurtTubeLocator5 = _transform.GetChildGameObject(_viewData.BlurtTubeLocator5, true).transform;

			//BlurtDoorLocator
			BlurtDoorLocator1 = _transform.GetChildGameObject(_viewData.BlurtDoorLocator1, true).transform;
			BlurtDoorLocator2 = _transform.GetChildGameObject(_viewData.BlurtDoorLocator2, true).transform;
			BlurtDoorLocator3 = _transform.GetChildGameObject(_viewData.BlurtDoorLocator3, true).transform;
			BlurtDoorLocator4 = _transform.GetChildGameObject(_viewData.BlurtDoorLocator4, true).transform;
			BlurtDoorLocator5 = _transform.GetChildGameObject(_viewData.BlurtDoorLocator5, true).transform;

			//blurtDunkShelfLocator
			BlurtDunkShelfLocator = _transform.GetChildGameObject(_viewData.BlurtDunkShelfLocator, true).transform;

			BlurtTriggerLocator1 = _transform.GetChildGameObject(_viewData.BlurtTriggerLocator1, true).transform;
			BlurtTriggerLocator2 = _transform.GetChildGameObject(_viewData.BlurtTriggerLocator2, true).transform;
			BlurtTriggerLocator3 = _transform.GetChildGameObject(_viewData.BlurtTriggerLocator3, true).transform;
			BlurtTriggerLocator4 = _transform.GetChildGameObject(_viewData.BlurtTriggerLocator4, true).transform;

			BlurtShelfLocator1 = _transform.GetChildGameObject(_viewData.BlurtShelfLocator1, true).transform;
			BlurtShelfLocator2 = _transform.GetChildGameObject(_viewData.BlurtShelfLocator2, true).transform;
			BlurtShelfLocator3 = _transform.GetChildGameObject(_viewData.BlurtShelfLocator3, true).transform;

			BossBlurtTriggerLocator1 = _transform.GetChildGameObject(_viewData.BossBlurtTriggerLocator1, true).transform;
			BossBlurtTriggerLocator2 = _transform.GetChildGameObject(_viewData.BossBlurtTriggerLocator2, true).transform;
			BossBlurtTriggerLocator3 = _transform.GetChildGameObject(_viewData.BossBlurtTriggerLocator3, true).transform;
			BossBlurtTriggerLocator4 = _transform.GetChildGameObject(_viewData.BossBlurtTriggerLocator4, true).transform;

			_slimePoolSplash = _transform.GetChildGameObject(_viewData.SlimePoolSplashPath, true);
			_slimePoolSplashParticles = _slimePoolSplash.GetComponent<ParticleSystem>();
			_slimeGush = _transform.GetChildGameObject(_viewData.Slimegushpath, true);
			_slimeGushParticles = _slimeGush.GetComponent<ParticleSystem>();

			_slimeDetach = _transform.GetChildGameObject(_viewData.Slimedetachpath, true);
			_slimeDetachParticles = _slimeDetach.GetComponent<ParticleSystem>();

			_slimeSplash = _transform.GetChildGameObject(_viewData.Slimesplashpath, true);
			_slimeSplashParticles = _slimeSplash.GetComponent<ParticleSystem>();

			LeftShelfAttract = _transform.GetChildGameObject(_viewData.Leftshelfattractpath, true);
			RightShelfAttract = _transform.GetChildGameObject(_viewData.Rightshelfattractpath, true);

			LeftFlipperLocator = _transform.GetChildGameObject(_viewData.Leftflipperlocatorpath, true).transform;
			SlimeSeatAttract = _transform.GetChildGameObject(_viewData.Slimeflipperattractpath, true);
			RightFlipperLocator = _transform.GetChildGameObject(_viewData.Rightflipperlocatorpath, true).transform;
			SlimeSeatLocator = _transform.GetChildGameObject(_viewData.Slimeseatlocatorpath, true).transform;

			RobotAnimator = _transform.GetChildGameObject(_viewData.Robotpath, true).GetComponent<Animator>();
			RobotLocator = _transform.GetChildGameObject(_viewData.Robotlocator, true).transform;
			RobotLocatorIntro = _transform.GetChildGameObject(_viewData.RobotlocatorIntro, true).transform;

			IntroOutro = _transform.GetChildGameObject(_viewData.Introoutropath, true);

			GameObject robotRootBlurt;

			robotRootBlurt = _transform.GetChildGameObject(_viewData.RobotblurtpathRoot, true);

			// The robot blurt root may be absent, so _outroBlurtRoot is set only when it is found.
			if (robotRootBlurt != null)
			{
				_outroBlurtRoot = robotRootBlurt.transform;
			}

			OutroSlime = _transform.GetChildGameObject(_viewData.Outroslimeanimatorpath, true).GetComponent<Animator>();

			_puddleAnimator1 = _transform.GetChildGameObject(_viewData.Puddlepath1, true).GetComponent<Animator>();
			_puddleAnimator2 = _transform.GetChildGameObject(_viewData.Puddlepath2, true).GetComponent<Animator>();
			_puddleAnimator3 = _transform.GetChildGameObject(_viewData.Puddlepath3, true).GetComponent<Animator>();

			_sunLocator = _transform.GetChildGameObject(_viewData.Sunlocatorpath, true).transform;
			_robotRoot = _transform.GetChildGameObject(_viewData.Robotrootpath, true);
		}


		/// <summary>
		/// Level one shows flipper set 1 and uses its attract lights. Every other level shows set 2
		/// with its lights, and a level-two game also hides the right part of set 2. It must run
		/// before any flipper attract call or TurnAllAttractsOff, since those lights are assigned
		/// only here.
		/// </summary>
		public void SetupFlippers()
		{
			if (PlayerDataService.IsLevelOneGame)
			{
				_transform.GetChildGameObject(_viewData.Flipperset1Path, true).SetActive(true);
				_transform.GetChildGameObject(_viewData.Flipperset2Path, true).SetActive(false);

				LeftFlipperAttract = _transform.GetChildGameObject(_viewData.Leftflipper1attractpath, true);
				RightFlipperAttract = _transform.GetChildGameObject(_viewData.Rightflipper1attractpath, true);
			}
			else
			{
				_transform.GetChildGameObject(_viewData.Flipperset1Path, true).SetActive(false);
				_transform.GetChildGameObject(_viewData.Flipperset2Path, true).SetActive(true);

				LeftFlipperAttract = _transform.GetChildGameObject(_viewData.Leftflipper2attractpath, true);
				RightFlipperAttract = _transform.GetChildGameObject(_viewData.Rightflipper2attractpath, true);

				if (PlayerDataService.IsLevelTwoGame)
				{
					_transform.GetChildGameObject(_viewData.Flipperset2Rightpath, true).SetActive(false);
				}
			}
		}

		/// <summary>
		/// Shows the meter that matches the level (ten beams for level one, eight for boss, six for
		/// level two) and builds the off/glow arrays and per-beam materials from formatted child
		/// paths. It then puts the slime textures and effect color onto the tube, pool, puddle and
		/// particles. If none of the three level flags is set, the count stays 0 and the arrays are
		/// empty.
		/// </summary>
		public void SetupSunAndLights(Texture slimeTexture, Color effectsColor, Texture slimeBitsTexture)
		{
			var sunBeamNumber = 0;

			if (PlayerDataService.IsLevelOneGame)
			{
				_transform.GetChildGameObject(_viewData.Metertenpath, true).SetActive(true);
				_transform.GetChildGameObject(_viewData.Metersixpath, true).SetActive(false);
				_transform.GetChildGameObject(_viewData.Metereightpath, true).SetActive(false);
				sunBeamNumber = 10;
			}
			else if (PlayerDataService.IsBossGame)
			{
				_transform.GetChildGameObject(_viewData.Metertenpath, true).SetActive(false);
				_transform.GetChildGameObject(_viewData.Metersixpath, true).SetActive(false);
				_transform.GetChildGameObject(_viewData.Metereightpath, true).SetActive(true);
				sunBeamNumber = 8;
			}
			else if (PlayerDataService.IsLevelTwoGame)
			{
				_transform.GetChildGameObject(_viewData.Metertenpath, true).SetActive(false);
				_transform.GetChildGameObject(_viewData.Metersixpath, true).SetActive(true);
				_transform.GetChildGameObject(_viewData.Metereightpath, true).SetActive(false);
				sunBeamNumber = 6;
			}

			_maxLights = sunBeamNumber;

			_sunBeamOff = new Transform[sunBeamNumber];
			_sunBeamGlow = new Transform[sunBeamNumber];

			/////////////lights///////////
			var lightObjPath = "";

			if (PlayerDataService.IsLevelOneGame)
			{
				lightObjPath = _viewData.Metertenpath + "/Meter_Ctrl/Meter 2/";
			}
			else if (PlayerDataService.IsBossGame)
			{
				lightObjPath = _viewData.Metereightpath + "/Meter_Ctrl/Meter 1/";
			}
			else if (PlayerDataService.IsLevelTwoGame)
			{
				lightObjPath = _viewData.Metersixpath + "/Meter_Ctrl/Meter/";
			}

			// Beam numbers start at 1, and the format gets the tens and units digits separately:
			// beam 7 passes 0 and 7, and beam 10 passes 1 and 0.
			for (int i = 1; i <= sunBeamNumber; i++)
			{
				_sunBeamOff[i - 1] = _transform.GetChildGameObject(lightObjPath + string.Format(_viewData.SunrayOffButtonFormat, i / 10, i % 10), true).transform;
				_sunBeamGlow[i - 1] = _transform.GetChildGameObject(lightObjPath + string.Format(_viewData.SunrayGlowControlFormat, i / 10, i % 10), true).transform;
			}


			_lightMaterial = new Material[sunBeamNumber];
			_lightFillMaterial = new Material[sunBeamNumber];
			for (int i = 1; i <= sunBeamNumber; i++)
			{
				// The outer-glow renderer is found by formatted name under each glow object; the
				// fill renderer is that object's second child. Both use Renderer.material, so each
				// beam gets its own instance and LightExtraBright tints one beam only.
				_lightMaterial[i - 1] = _sunBeamGlow[i - 1].GetChildGameObject(string.Format(_viewData.OuterGlowFormat, i / 10, i % 10), true).GetComponent<Renderer>().material;
				_lightFillMaterial[i - 1] = _sunBeamGlow[i - 1].GetChild(1).GetComponent<Renderer>().material;
			}

			// These use sharedMaterial, so the texture goes onto the material asset itself and
			// shows on every renderer that shares it.
			_transform.GetChildGameObject("SlimeMachine_Tube/SlimeTube_Root/FX_SlimeGush/FX_SlimeBits", true).GetComponent<Renderer>().sharedMaterial.mainTexture = slimeBitsTexture;

			//Pool texture change
			_transform.GetChildGameObject(@"SlimeMachine/Master_Ctrl/Root_Ctrl/PoolBottom_Ctrl/PoolTop_Ctrl/PoolSlime_Ctrl/PoolTop", true).GetComponent<Renderer>().sharedMaterial.mainTexture = slimeTexture;

			//Tube texture change
			_transform.GetChildGameObject(@"SlimeMachine_Tube/SlimeTube_Root/SlimeTubeMain_Ctrl/SlimeTube 1/Slime_OuterLayerTube", true).GetComponent<Renderer>().sharedMaterial.mainTexture = slimeTexture;
			_transform.GetChildGameObject(@"SlimeMachine_Tube/SlimeTube_Root/SlimeTubeMain_Ctrl/SlimeTube 1/Slime_MainTube", true).GetComponent<Renderer>().sharedMaterial.mainTexture = slimeTexture;

			//Ramp texture change
			_transform.GetChildGameObject(@"SlimeMachine/Master_Ctrl/Root_Ctrl/SlimePuddles/Puddle1/Puddle1_Ctrl/Puddle_01/Main", true).GetComponent<Renderer>().sharedMaterial.mainTexture = slimeTexture;

			//particle FX	
			var pSplashMain = _transform.GetChildGameObject(@"SlimeMachine/Master_Ctrl/Root_Ctrl/LocatorSlimePool/FX_PoolSplash", true).GetComponent<ParticleSystem>().main;
			pSplashMain.startColor = effectsColor;

			var pGushMain = _transform.GetChildGameObject(@"SlimeMachine_Tube/SlimeTube_Root/FX_SlimeGush", true).GetComponent<ParticleSystem>().main;
			pGushMain.startColor = effectsColor;

			var pDetachMain = _transform.GetChildGameObject(@"SlimeMachine_Tube/SlimeTube_Root/FX_SlimeDetach", true).GetComponent<ParticleSystem>().main;
			pDetachMain.startColor = effectsColor;

			var pSplashmain = _transform.GetChildGameObject(@"SlimeMachine_Tube/SlimeTube_Root/FX_SlimeSplash", true).GetComponent<ParticleSystem>().main;
			pSplashmain.startColor = effectsColor;
		}



		/// <summary>
		/// Fires the view-data reset trigger on the main machine animator only; puddles reset
		/// through ResetPuddles.
		/// </summary>
		public void Reset()
		{
			_animator.SetTrigger(_viewData.ResetTrigger);
		}

		/// <summary>
		/// GetPinballMachineAnimString turns the enum into the animator parameter name; an unmapped
		/// value gives an empty name.
		/// </summary>
		public void SetTrigger(PinballMachineAnimationNames name)
		{
			_animator.SetTrigger(GetPinballMachineAnimString(name));
		}

		public void SetBool(PinballMachineAnimationNames name, bool isOn)
		{
			_animator.SetBool(GetPinballMachineAnimString(name), isOn);
		}

		public void SetFloat(PinballMachineAnimationNames name, float value)
		{
			_animator.SetFloat(GetPinballMachineAnimString(name), value);
		}

		public void SetInt(PinballMachineAnimationNames name, int value)
		{
			_animator.SetInteger(GetPinballMachineAnimString(name), value);
		}

		/// <summary>
		/// Goes to the separate slime animator, not the machine animator.
		/// </summary>
		public void SetSlimeTrigger(SlimeAnimationNames name)
		{
			_slimeAnimator.SetTrigger(GetSlimeAnimString(name));
		}

		public void SetPuddleTrigger(PuddleAnimationNames name, int puddleNumber)
		{
			Animator puddleAnimator = GetPuddleAnimator(puddleNumber);

			puddleAnimator.SetTrigger(GetPuddleAnimString(name));
		}

		/// <summary>
		/// Only 1, 2 and 3 map to an animator; any other number returns null.
		/// </summary>
		private Animator GetPuddleAnimator(int num)
		{
			switch (num)
			{
				case 1:
					return _puddleAnimator1;
				case 2:
					return _puddleAnimator2;
				case 3:
					return _puddleAnimator3;
				default:
					return null;
			}
		}

		/// <summary>
		/// Maps each enum value to its string in view data; some are triggers, others are state
		/// tags or layer names used by IsCurrentTag. Unmapped values give string.Empty. Names are
		/// read on every call, so OnReady must have set _viewData.
		/// </summary>
		public string GetPinballMachineAnimString(PinballMachineAnimationNames animName)
		{
			switch (animName)
			{
				case PinballMachineAnimationNames.DoneButton_Push:
					return _viewData.Donebuttonpushtrigger;

				case PinballMachineAnimationNames.Door_FullOpen:
					return _viewData.Doorfullopentrigger;

				case PinballMachineAnimationNames.Door_HalfOpen:
					return _viewData.Doorhalfopentrigger;

				case PinballMachineAnimationNames.Door_Close:
					return _viewData.Doorclosetrigger;

				case PinballMachineAnimationNames.DunkShelf_Up:
					return _viewData.Dunkshelfuptrigger;

				case PinballMachineAnimationNames.DunkShelf_Down:
					return _viewData.Dunkshelfdowntrigger;

				case PinballMachineAnimationNames.LeftLever_Flip:
					return _viewData.Leftleverfliptrigger;

				case PinballMachineAnimationNames.Pool_Shake:
					return _viewData.Poolshaketrigger;

				case PinballMachineAnimationNames.Shelf_In:
					return _viewData.Shelfintrigger;

				case PinballMachineAnimationNames.Shelf_Out:
					return _viewData.Shelfouttrigger;

				case PinballMachineAnimationNames.Spring_Pull:
					return _viewData.Springpulltrigger;

				case PinballMachineAnimationNames.Spring_Release:
					return _viewData.Springreleasetrigger;

				case PinballMachineAnimationNames.Sun_Hit:
					return _viewData.Sunhittrigger;

				case PinballMachineAnimationNames.Sun_Out_Flag:
					return _viewData.Sunoutflag;

				case PinballMachineAnimationNames.Target_Hit:
					return _viewData.Targethittrigger;

				case PinballMachineAnimationNames.ReleaseTag:
					return _viewData.Releasetag;

				case PinballMachineAnimationNames.SpringLayerName:
					return _viewData.SpringLayerName;

				case PinballMachineAnimationNames.DoorFullOpenTag:
					return _viewData.DoorFullOpenTag;

				case PinballMachineAnimationNames.DoorLayerName:
					return _viewData.DoorLayerName;

				case PinballMachineAnimationNames.SunHit4blurtsTrigger:
					return _viewData.SunHit4blurtsTrigger;

				case PinballMachineAnimationNames.PoolShakeTrigger:
					return _viewData.PoolShakeTrigger;

				case PinballMachineAnimationNames.PoolSplashTrigger:
					return _viewData.PoolSplashTrigger;

				case PinballMachineAnimationNames.PoolWavesTrigger:
					return _viewData.PoolWavesTrigger;

				case PinballMachineAnimationNames.PoolFillTrigger:
					return _viewData.PoolFillTrigger;

				case PinballMachineAnimationNames.RightLeverFlipTrigger:
					return _viewData.RightLeverFlipTrigger;

				case PinballMachineAnimationNames.LeftLeverResetTrigger:
					return _viewData.LeftLeverResetTrigger;

				case PinballMachineAnimationNames.LeftLever2ResetTrigger:
					return _viewData.Leftleverresettrigger2;

				case PinballMachineAnimationNames.RightLever2ResetTrigger:
					return _viewData.Rightleverresettrigger2;

				case PinballMachineAnimationNames.LeftLever2Flip:
					return _viewData.Leftleverfliptrigger2;

				case PinballMachineAnimationNames.RightLever2Flip:
					return _viewData.Rightleverfliptrigger2;

				case PinballMachineAnimationNames.Dunk_Flip_Up:
					return _viewData.Dunkshelffliptrigger;

				case PinballMachineAnimationNames.SunIntroHitTrigger:
					return _viewData.Sunintrohittrigger;

				case PinballMachineAnimationNames.PoolSmallSplash:
					return _viewData.PoolSmallSplashTrigger;

				case PinballMachineAnimationNames.RightLeverResetTrigger:
					return _viewData.RightLeverResetTrigger;

				case PinballMachineAnimationNames.TubeLightsOffTrigger:
					return _viewData.Tubelightsofftrigger;

				case PinballMachineAnimationNames.TubeLightsPlayTrigger:
					return _viewData.Tubelightsplaytrigger;

				case PinballMachineAnimationNames.ShadowOutTrigger:
					return _viewData.Shadowouttrigger;

				case PinballMachineAnimationNames.ShadowInTrigger:
					return _viewData.Shadowintrigger;
			}
			return string.Empty;
		}

		/// <summary>
		/// Slime counterpart of the mapping above; TargetHitTrigger returns the same view data
		/// string as the machine's Target_Hit.
		/// </summary>
		public string GetSlimeAnimString(SlimeAnimationNames animName)
		{
			switch (animName)
			{
				case SlimeAnimationNames.SlimeScrollTrigger:
					return _viewData.Slimescrolltrigger;

				case SlimeAnimationNames.SlimeDrainTrigger:
					return _viewData.Slimedraintrigger;

				case SlimeAnimationNames.StartTag:
					return _viewData.Starttag;

				case SlimeAnimationNames.SplashTag:
					return _viewData.Splashtag;

				case SlimeAnimationNames.DetachTag:
					return _viewData.Detachtag;

				case SlimeAnimationNames.SlimeLayerName:
					return _viewData.Slimelayername;

				case SlimeAnimationNames.TargetHitTrigger:
					return _viewData.Targethittrigger;
			}
			return string.Empty;
		}

		public string GetPuddleAnimString(PuddleAnimationNames animName)
		{
			switch (animName)
			{
				case PuddleAnimationNames.ResetTrigger:
					return _viewData.Puddleresettrigger;

				case PuddleAnimationNames.PlayTrigger:
					return _viewData.Puddleplaytrigger;

				case PuddleAnimationNames.OnTrigger:
					return _viewData.Puddleontrigger;
			}
			return string.Empty;
		}

		/// <summary>
		/// Keeps the cached flag, the animator's button bool and the button's material blend in
		/// step: blend 1 when enabled and 0 when disabled.
		/// </summary>
		public void SetButtonEnabled(bool toEnable)
		{
			_isButtonEnabled = toEnable;
			_animator.SetBool(_viewData.ButtonEnableFlag, toEnable);
			if (toEnable)
			{
				SetMaterialBlend(1f);
			}
			else
			{
				SetMaterialBlend(0f);
			}
		}

		private void SetMaterialBlend(float value)
		{
			_doneButtonOnMat.SetFloat("_BlendAmount", value);
		}

		/// <summary>
		/// Stores the given array, which callers read back through OutroBlurts.
		/// </summary>
		public void SetOutroBlurts(IBlurtController[] blurtControllers)
		{
			OutroBlurts = blurtControllers;
		}

		/// <summary>
		/// Looks up the layer index by name, then asks whether the state now playing on that layer
		/// carries the tag the enum maps to.
		/// </summary>
		public bool IsCurrentTag(PinballMachineAnimationNames tag, string layerName)
		{
			return _animator.GetCurrentAnimatorStateInfo(_animator.GetLayerIndex(layerName)).IsTag(GetPinballMachineAnimString(tag));
		}

		public bool IsCurrentTag(SlimeAnimationNames tag, string layerName)
		{
			return _slimeAnimator.GetCurrentAnimatorStateInfo(_slimeAnimator.GetLayerIndex(layerName)).IsTag(GetSlimeAnimString(tag));
		}

		public Transform GetBlurtShelfLocator(int fromNum)
		{
			switch (fromNum)
			{
				case 1:
					return BlurtShelfLocator1;
				case 2:
					return BlurtShelfLocator2;
				case 3:
					return BlurtShelfLocator3;

				default:
					return null;

			}
		}

		/// <summary>
		/// In a boss game slots 1 to 4 return the boss locators, otherwise the standard ones, and
		/// anything else gives null. GetInitialBlurtTriggerLocator and GetBossBlurtTriggerLocator
		/// each return one set whatever the game type.
		/// </summary>
		public Transform GetBlurtTriggerLocator(int fromNum)
		{
			switch (fromNum)
			{

				case 1:
					if (PlayerDataService.IsBossGame)
					{
						return BossBlurtTriggerLocator1;
					}
					return BlurtTriggerLocator1;
				case 2:
					if (PlayerDataService.IsBossGame)
					{
						return BossBlurtTriggerLocator2;
					}

					return BlurtTriggerLocator2;
				case 3:
					if (PlayerDataService.IsBossGame)
					{
						return BossBlurtTriggerLocator3;
					}

					return BlurtTriggerLocator3;
				case 4:
					if (PlayerDataService.IsBossGame)
					{
						return BossBlurtTriggerLocator4;
					}

					return BlurtTriggerLocator4;

				default:
					return null;
			}
		}

		public Transform GetInitialBlurtTriggerLocator(int fromNum)
		{
			switch (fromNum)
			{
				case 1:
					return BlurtTriggerLocator1;
				case 2:
					return BlurtTriggerLocator2;
				case 3:
					return BlurtTriggerLocator3;
				case 4:
					return BlurtTriggerLocator4;

				default:
					return null;

			}
		}

		public Transform GetBossBlurtTriggerLocator(int fromNum)
		{
			switch (fromNum)
			{
				case 1:
					return BossBlurtTriggerLocator1;
				case 2:
					return BossBlurtTriggerLocator2;
				case 3:
					return BossBlurtTriggerLocator3;
				case 4:
					return BossBlurtTriggerLocator4;

				default:
					return null;

			}
		}


		/// <summary>
		/// Slots 1 to 5; any other number gives null, as in the tube lookup below.
		/// </summary>
		public Transform GetBlurtDoorLocator(int fromNum)
		{
			switch (fromNum)
			{
				case 1:
					return BlurtDoorLocator1;
				case 2:
					return BlurtDoorLocator2;
				case 3:
					return BlurtDoorLocator3;
				case 4:
					return BlurtDoorLocator4;
				case 5:
					return BlurtDoorLocator5;

				default:
					return null;

			}
		}

		public Transform GetBlurtDunkShelfLocator()
		{
			return BlurtDunkShelfLocator;
		}

		public Transform GetBlurtTubeLocator(int fromNum)
		{
			switch (fromNum)
			{
				case 1:
					return BlurtTubeLocator1;
				case 2:
					return BlurtTubeLocator2;
				case 3:
					return BlurtTubeLocator3;
				case 4:
					return BlurtTubeLocator4;
				case 5:
					return BlurtTubeLocator5;
				default:
					return null;
			}
		}

		/// <summary>
		/// Compares the earned count with the maximum in the world settings, not with the meter
		/// length _maxLights.
		/// </summary>
		public bool SunRaysAtMax()
		{
			return TotalSunrays >= WorldController.Settings.MaxSunRays;
		}
	}
}
