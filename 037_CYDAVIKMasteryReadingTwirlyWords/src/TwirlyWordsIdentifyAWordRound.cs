/*
 * Runs one identify-a-word round on a rotating carousel of mascots, switching phases by swapping
 * which handlers are subscribed to the carousel's correct, wrong and rotated events. The first two
 * correct answers use tutorial handlers. Normal play follows until six correct answers or three
 * wrong ones, and wrong answers escalate to guided tile dragging. A celebration then starts
 * extended play, which ends on a wrong answer, on six more correct answers, or the second time the
 * starting mascot comes round. A photo sequence shows the capped score before EndRound resets the
 * counters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.CoroutineServices.V1;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.TwirlyWords
{
	/// <summary>Responsible for the GamePlay.IdentifyWord round functionality.</summary>
	internal class TwirlyWordsIdentifyAWordRound : TwirlyWordsBaseRound
	{
		/// <summary>
		/// Counts correct answers from the tutorial and normal phases together: two tutorial
		/// answers plus four normal ones reach the six that trigger the celebration.
		/// </summary>
		private int					_numOfCAs;
        private TwirlyWordsPhotoController _photoController;

        private List<ITwirlyWordsTile> _finalWordTiles = new List<ITwirlyWordsTile>();

		/// <summary>
		/// Extended-play state: the correct-answer count, the phase flag, and how often the mascot
		/// that was current when extended play began has come round again.
		/// </summary>
		private int			_numOfExtendedPlayCAs;
		private bool		_isExtendedPlay;
		private int			_extendedPlayRevolutions;
		private Mascot		_extendedStartMascot;

        #region BaseGamePlayRound

        protected override IPromise CreateTiles(TileSetupInfo tileSetupInfo, string tileColor)
        {
	        // The round's target word is the key of the first entry in Words.
	        CurrentWord = RoundDataPayload.Words.ElementAt(0).Key;

	        TileFactory.Setup(tileSetupInfo);

	        // One display tile per entry in AllWords, stored in order, so _finalWordTiles[0]
	        // matches the first entry.
	        foreach (var wordLetters in RoundDataPayload.AllWords)
	        {
		        var finalWordTile = TileFactory.Create<TwirlyWordsTile>(Vector3.zero, Tile.Size.Small, null, tileColor);
		        finalWordTile.Setup(wordLetters.Word, wordLetters.Text, Camera, true);
		        finalWordTile.IsDraggableEnabled = false; //base word not draggable at all
		        _finalWordTiles.Add(finalWordTile);
	        }

	        // Each phoneme of the target word yields a playable tile and a matching "ghost" tile,
	        // so Tiles and GhostTiles stay the same length and index-aligned.
	        var wordPhonemes = RoundDataPayload.Phonemes[CurrentWord];
	        foreach (var wordPhoneme in wordPhonemes)
	        {
		        //create actual tiles
		        var tile = SetupTileUsingLetterData(wordPhoneme, tileColor);
		        tile.SetRidingState(false);

		        Tiles.Add(tile);

		        tile.TileTapEvent += LogTileTap;

		        //create ghost tiles
		        var ghostTile = SetupTileUsingLetterData(wordPhoneme, "ghost");
		        tile.SetRidingState(false);

		        GhostTiles.Add(ghostTile);
	        }
	        // All tiles are created synchronously, so the promise is already resolved.
	        return Promise.Resolved();
        }

        protected override IPromise SetupMascots()
        {
	        return Carousel.SetupMascots(RoundDataPayload, Tiles, _finalWordTiles, GhostTiles);
        }

		protected override void StartIdlePattern()
		{
			base.StartIdlePattern();
			// Disco is switched back on when idling only during extended play; StartRound turns it
			// off.
			if (_isExtendedPlay)
			{
				DiscoService.IsActive = true;
			}
		}

		protected override IPromise PlayRobotIntro()
		{
			Carousel.RobotScoreboard.SetupForRound(CurrentWord);
			return Promise.Resolved();
		}

		protected override void StartRound()
		{
			GameAnalyticsReporter.LogStartRoundEvent_Identify((RoundNumber-1), CurrentWord);
            
			Carousel.ShowAllMascotWordTiles(true);

			// The photo controller is looked up in the scene at each round start; Reset depends on
			// this field having been set here.
			_photoController = UnityEngine.Object.FindObjectOfType<TwirlyWordsPhotoController>();
			_photoController.Reset();

			//Disallow Disco for starts of rounds:
			DiscoService.IsActive = false;

			// Each step runs after the previous narration's promise. The last step removes the
			// normal answer handlers, so the tutorial handler receives correct answers and wrong
			// answers have no handler until the second tutorial answer.
			var narrOpeningVO = new List<Func<IPromise>>
			{
				(() => {return AudioManager.Play(string.Format(GameAudioData.NarratorVOITWKeys.NarrItwFindTheWordFormat, CurrentWord)); })
				,(() => {return AudioManager.Play(string.Format(GameAudioData.NarratorVOITWKeys.NarrItwTimesAndYouWinFormat, 6));})
				,(() => {return AudioManager.Play(GameAudioData.NarratorVOITWKeys.NarrItwGetReady);})
				,(() =>
				{
					Carousel.ShowRotateButton(true);
					Carousel.ToggleGuidepostLights(true);
					return AudioManager.Play(GameAudioData.NarratorVOITWKeys.NarrItwGo);
				})
				,(() =>
				{
					Carousel.OnCorrectAnswer -= OnCorrectAnswer;
					Carousel.OnWrongAnswer -= OnWrongAnswer;
					Carousel.OnCorrectAnswer += OnTutorialCorrectAnswer;

					GameAnalyticsReporter.LogStartQuestionEvent("identify_question", (RoundNumber-1));

					Carousel.EnableRotateButton(true);
					Carousel.PointAtRotateButton();
					InactivityService.SetState(InactivityState.NarrItwTapTheButtonWhenYouSeeTheWordFormat, CurrentWord);

					return Promise.Resolved();
				})
			};

			// The sequence's promise is not awaited, so StartRound returns while the narration is
			// still playing.
			PromiseUtilities.Sequence(narrOpeningVO);
		}

		/// <summary>
		/// Plays the effects for the final word tile of the last mascot to enter; the returned
		/// promise follows that tile's word animation.
		/// </summary>
		private IPromise PlayCAAnimations()
		{
			var ghostWordTile = Carousel.LastEnteredMascot.FinalWordTile;

			Carousel.FlashGuidePosts();
			ghostWordTile.PlayTileVO();
			return ghostWordTile.PlayWordAnimation(ghostWordTile.SoundId);
		}

		/// <summary>
		/// Handles correct answers during the tutorial: each one adds a checkmark, and the second
		/// hands control to the normal handlers.
		/// </summary>
		private void OnTutorialCorrectAnswer()
		{
			// turn off any part of the tutorial that was left on:
			HelpingHand.Hide();
			Carousel.ToggleGuidepostLights(false);

			GameCoroutineService.Run(StartOnPatternEnum());

			// Removed on every tutorial answer, so the guide toggling is live only between the
			// first and second correct answers.
			Carousel.OnCarouselRotated -= ShowHideCarouselGuides;
			
			PlayCAAnimations().Then(() =>
			{
				Carousel.RobotScoreboard.AddCheckmark();

				// Example: the first answer sets _numOfCAs to 1 and keeps carousel speed with
				// guides on; the second sets it to 2, restores the normal handlers and releases
				// the speed.
				switch (++_numOfCAs)
				{
					case 1:
						Carousel.MaintainSpeed = true;
						Carousel.OnCarouselRotated += ShowHideCarouselGuides;
						break;

					case 2:
						Carousel.OnCorrectAnswer -= OnTutorialCorrectAnswer;
						Carousel.OnCorrectAnswer += OnCorrectAnswer;
						Carousel.OnWrongAnswer += OnWrongAnswer;
							
						Carousel.MaintainSpeed = false;
						break;
				}
			});
		}

		private void ShowHideCarouselGuides()
		{
			// Points at the button and lights the guideposts only while the target word's mascot
			// is the last one to enter.
			if(Carousel.LastEnteredMascot != null)
			{
				if(Carousel.LastEnteredMascot.Word == CurrentWord)
				{
					Carousel.PointAtRotateButton();
					Carousel.ToggleGuidepostLights(true);
				}
				else
				{
					HelpingHand.Hide();
					Carousel.ToggleGuidepostLights(false);
				}

			}
		}

		/// <summary>
		/// Subscribed while extended play runs; a wrong answer is simulated the second time the
		/// starting mascot re-enters. Any extended correct answer unsubscribes it.
		/// </summary>
		private void CheckToAutoEndExtendedPlay()
		{
			if(_isExtendedPlay && Carousel.LastEnteredMascot == _extendedStartMascot )
			{
				_extendedPlayRevolutions++;

				if(_extendedPlayRevolutions == 2)
				{
					OnExtendedPlayWrongAnswer();
				}
			}
		}

		protected override void OnCorrectAnswer()
		{
			// Analytics tag the answer as an intervention while guided gameplay is on.
			GameAnalyticsReporter.LogSubmitEvent_Identify(true, IsGuidedGameplay ? SubmitEvent.EventType.Intervention : SubmitEvent.EventType.Gameplay);

			HelpingHand.Hide();

			// In guided gameplay, set by SetupTilesToDrag, the mascot tap sequence runs instead of
			// normal scoring.
			if(IsGuidedGameplay)
			{
				PlayMascotTapSequence();
				return;
			}


			Carousel.EnableRotateButton(false);

			GameCoroutineService.Run(StartOnPatternEnum());
      
			PlayCAAnimations().Then(() =>
			{
				// Once three wrong answers have occurred, no checkmark or count is added.
				if(NumOfWAs < 3)
				{
					Carousel.RobotScoreboard.AddCheckmark();
					_numOfCAs++;
				}
				
				// Ends normal play at six counted correct answers or at three wrong answers;
				// otherwise the player keeps going.
				if(_numOfCAs == 6 || NumOfWAs == 3)
				{
					//IdentifyEndQuestion
					GameAnalyticsReporter.LogEndQuestionEvent_Identify(_numOfCAs, NumOfWAs);
					
					//Start BAW
					GameAnalyticsReporter.LogStartQuestionEvent("identify_bonus", (RoundNumber-1));
					
					PlayRoundCelebration();
				}
				else
				{
					InactivityService.RestartTimer();
					Carousel.EnableRotateButton(true);
				}
			});
		}

		/// <summary>
		/// Escalates feedback: the first miss plays a short line, the second also slows the
		/// carousel and guides the player, and the third switches to guided dragging.
		/// </summary>
		protected override void OnWrongAnswer()
		{
			GameAnalyticsReporter.LogSubmitEvent_Identify(false, IsGuidedGameplay ? SubmitEvent.EventType.Intervention : SubmitEvent.EventType.Gameplay);

			InactivityService.PauseTimer();

			AddSlip(Carousel.LastEnteredMascot.Word);

			Carousel.LastEnteredMascot.PlayAnimation(Mascot.AnimationState.WA);
			Carousel.ShowRotateButton(false);
			Carousel.EnableRotateButton(false);
			// The index is computed before the increment below, so the first miss logs "WAF_1"
			// with value 1.
			LearningAnalyticsService.LogFeedback("WAF_" + (NumOfWAs + 1), NumOfWAs + 1);
			switch (++NumOfWAs)
			{
				case 1:
					WA1().Then(() =>
					{
						InactivityService.RestartTimer();
						ShowAndEnableRotateButton();
					});
					break;

				case 2:
					WA2().Then(() =>
					{
						InactivityService.RestartTimer();
                        
                        ShowAndEnableRotateButton();

						Carousel.RobotScoreboard.Flip();
					});
					break;

				case 3:
					WA3();
					break;
			}
		}

		/// <summary>
		/// The button becomes enabled only after its show promise resolves. In guided gameplay it
		/// points at the button once and then clears the flag.
		/// </summary>
		private void ShowAndEnableRotateButton()
		{
			Carousel.ShowRotateButton(true).Then(() =>
			{
				Carousel.EnableRotateButton(true);

			    if (IsGuidedGameplay)
			    {
			        Carousel.PointAtRotateButton();
			        IsGuidedGameplay = false;
			    }
			});
		}
		
		#region WA Methods

		private IPromise WA1()
		{
			return AudioManager.Play(GameAudioData.NarratorVOWAFBKeys.NarrItwWafbUhOh);
		}

		/// <summary>
		/// Wraps the nested narration and rotation chain in its own promise, resolved only at the
		/// end, so callers wait for the whole chain. If any inner step never resolves, neither does
		/// this promise.
		/// </summary>
		private IPromise WA2()
		{
			var wa2Promise = new Promise();

			Carousel.SlowDown();
			Carousel.RobotScoreboard.Flip();

            WA1().Then(() => {
				AudioManager.Play(GameAudioData.NarratorVOWAFBKeys.NarrItwWafbTryAgainTapTheButtonWhenYouSeeTheWordFormat, CurrentWord)
                    .Then(() =>
                    {
                        //create guided gameplay here
						Carousel.RotateToTargetMascot(0)
                            .Then(() =>
                            {
							    Carousel.ToggleGuidepostLights(true);
								Carousel.PointAtRotateButton();
								InactivityService.SetState(InactivityState.NarrItwTapTheButtonWhenYouSeeTheWordFormat, CurrentWord);
                                wa2Promise.Resolve();
                            });
                    });
            });

            return wa2Promise;
		}

		/// <summary>
		/// Rotates to mascot 0, splits its tiles out and removes them, then hands the tiles to the
		/// player to drag back.
		/// </summary>
		private IPromise WA3()
		{
			var wa3Sequence = new List<Func<IPromise>>
			{
				(() => { return Carousel.RotateToTargetMascot(0); }),
				(() => { return Carousel.GetCurrentMascot().SplitOutTiles(Tiles); }),
				(() => { return Carousel.GetCurrentMascot().RemoveAllTiles(); }),
				SetupTilesToDrag
			};

			return PromiseUtilities.Sequence(wa3Sequence);
		}

		/// <summary>
		/// Retargets every tile at the current mascot and turns on guided gameplay. It forces the
		/// last-entered mascot so later handlers such as PlayCAAnimations and AddSlip use this
		/// mascot.
		/// </summary>
		private IPromise SetupTilesToDrag()
		{
			//setup perk to make tiles draggable:
			for (var i = 0; i < Tiles.Count; i++)
			{
				Tiles[i].IsDraggableEnabled = false;
				Tiles[i].SetTargets(Carousel.GetCurrentMascotCollider(), Carousel.GetCurrentMascotTargets());
			}

			IsGuidedGameplay = true;
			FinalWordTile = _finalWordTiles[0];
            Carousel.ForceLastEnteredMascot(Carousel.GetCurrentMascot());
            
			var vo = "";

			//Setup an event to enable the tiles once the VO plays, using force drag:
		    Carousel.RobotScoreboard.Flip();

			// For these three words, a "drag here" narration is used instead. The forced tile
			// stays locked until the narration ends, and the method returns early.
			switch (CurrentWord)
			{
				case "are":
				case "i":
				case "a":
				{
					ForceDragNextTile();
					//have the first tile non-draggable while the VO plays.
					Tiles[ForcedTileIndex].IsDraggableEnabled = false;

					var _voDragTileToMakeTheWord = string.Format(GameAudioData.NarratorVOBAWKeys.NarrBawDragHereFormat, CurrentWord);
					return AudioManager.Play(_voDragTileToMakeTheWord).Then(() =>
					{
						InactivityService.SetState(InactivityState.NarrBawDragHereFormat, CurrentWord);
						Tiles[ForcedTileIndex].IsDraggableEnabled = true;
					});
				}
			}


			// Chooses the plural or singular prompt by phoneme count: three phoneme entries give
			// "tiles", one gives "tile". The same test picks the matching inactivity state.
			if (RoundDataPayload.Phonemes[CurrentWord].Length > 1)
			{
				vo = string.Format(GameAudioData.NarratorVOBAWKeys.NarrBawDragTheTilesToMakeTheWordFormat, CurrentWord);
			}
			else
			{
				vo = string.Format(GameAudioData.NarratorVOBAWKeys.NarrBawDragTheTileToMakeTheWordFormat, CurrentWord);
			}

			return AudioManager.Play(vo).Then(() =>
			{
				if (RoundDataPayload.Phonemes[CurrentWord].Length > 1)
				{
					InactivityService.SetState(InactivityState.NarrBawDragTheTilesToMakeTheWordFormat, CurrentWord);
				}
				else
				{
					InactivityService.SetState(InactivityState.NarrBawDragTheTileToMakeTheWordFormat, CurrentWord);
				}

				ForceDragNextTile();
			});
		}

		#endregion WA Methods

		/// <summary>
		/// After three wrong answers, extended play is entered with keepPlaying false. The flag is
		/// set, so the celebration plays the extended line and completes straight into the photo
		/// sequence, skipping extended scoring.
		/// </summary>
		protected override IPromise PlayContinueVO()
		{
			if (_isExtendedPlay)
			{
				DiscoService.IsActive = true;
			}

			if(  NumOfWAs >= 3 )
			{
				EnterExtendedPlay(false);

				return Promise.Resolved();
			}

			return AudioManager.Play(GameAudioData.NarratorVOWAFBKeys.NarrItwWafbGreatLetsTryAnother).Then(ShowAndEnableRotateButton);
		}
        

		/// <summary>
		/// Replaces the normal handlers. With keepPlaying true, it subscribes the extended handlers
		/// and records the starting mascot and a zeroed revolution count for the auto-end check.
		/// </summary>
		private void EnterExtendedPlay(bool keepPlaying)
		{
			_isExtendedPlay = true;
			DiscoService.IsActive = true;

			Carousel.OnCorrectAnswer -= OnCorrectAnswer;
			Carousel.OnWrongAnswer -= OnWrongAnswer;

			if(keepPlaying)
			{
				InactivityService.RestartTimer();
				Carousel.OnCorrectAnswer += OnExtendedPlayCorrectAnswer;
				Carousel.OnWrongAnswer += OnExtendedPlayWrongAnswer;
				Carousel.OnCarouselRotated += CheckToAutoEndExtendedPlay;
				InactivityService.SetState(InactivityState.None);
            
				_extendedStartMascot = Carousel.LastEnteredMascot;
				_extendedPlayRevolutions = 0;

				ShowAndEnableRotateButton();
			}
			else
			{
				PlayRoundCelebration();
			}
		}

        /// <summary>
        /// Hides the base method with new, so calls from this class reach this version. The
        /// auto-end rotation check is removed before the celebration starts.
        /// </summary>
        private new void PlayRoundCelebration()
        {
	        GameCoroutineService.Run(StartOnPatternEnum());

	        Carousel.OnCarouselRotated -= CheckToAutoEndExtendedPlay;

	        Carousel.ShowRotateButton(false);

	        PlayRoundCelebrationVisuals().Then(OnCelebrationComplete);

		}
        
        /// <summary>
        /// The first celebration resets the scoreboard checkmarks between its two narration lines;
        /// the extended-play celebration plays a single line.
        /// </summary>
        private IPromise PlayRoundCelebrationVisuals()
        {
			Carousel.TriggerCelebrationParticle();

			if (!_isExtendedPlay)
			{
                return AudioManager.Play(GameAudioData.NarratorVOITWKeys.NarrItwNiceWork)
							.Then(() =>
							{
                                Carousel.RobotScoreboard.ResetCheckmarks();
								return AudioManager.Play(GameAudioData.NarratorVOITWKeys.NarrGeneralKeepGoing);
							});
			}

        	return AudioManager.Play(GameAudioData.NarratorVOBAWKeys.NarrBawYouDidIt);
        }

		/// <summary>
		/// The first celebration completion starts extended play; the second finishes the round.
		/// </summary>
		private void OnCelebrationComplete()
		{
			if (!_isExtendedPlay)
			{
				// Enter extended play and keep playing
				EnterExtendedPlay(true);
			}
			else
			{
				InactivityService.CancelTimer();

				// The combined score is capped at six: six normal plus two extended answers gives
				// 8, reported as 6.
				var numScored = _numOfCAs + _numOfExtendedPlayCAs;

				if (numScored > 6)
				{
					numScored = 6;
				}

				// The win sound plays only if all six extended answers were reached.
				if (_numOfExtendedPlayCAs == 6)
				{
					AudioManager.Play(GameAudioData.SFXKeys.SfxExtendedPlayWin);
				}
				else
				{
					AudioManager.Play(GameAudioData.SFXKeys.SfxExtendedPlayLose);
				}

				Carousel.OnCorrectAnswer -= OnExtendedPlayCorrectAnswer;
				Carousel.OnWrongAnswer -= OnExtendedPlayWrongAnswer;

				// EndRound runs only after the photo sequence resolves.
				_photoController.PlayPhotoSequence(CurrentWord, numScored, _numOfExtendedPlayCAs == 6, Carousel, Camera, IsLastRound).Then(() => { EndRound(); });
			}
		}

		/// <summary>
		/// Each extended correct answer resets the timer and drops the auto-end check.
		/// </summary>
		private void OnExtendedPlayCorrectAnswer()
		{
			InactivityService.RestartTimer();

			Carousel.OnCarouselRotated -= CheckToAutoEndExtendedPlay;
			InactivityService.SetState(InactivityState.NarrItwTapTheButtonWhenYouSeeTheWordFormat, CurrentWord);

			PlayCAAnimations().Then(() =>
			{
				Carousel.RobotScoreboard.AddCheckmark();

				// The sixth extended correct answer triggers the final celebration.
				if (++_numOfExtendedPlayCAs == 6)
				{
					PlayRoundCelebration();
				}
			});
		}

		private void OnExtendedPlayWrongAnswer()
		{
			InactivityService.CancelTimer();
			PlayRoundCelebration();
		}

		protected override void EndRound()
		{
			// Reports the extended count, with 0 when six were reached and 1 otherwise, before the
			// counters are cleared.
			GameAnalyticsReporter.LogEndQuestionEvent_Identify(_numOfExtendedPlayCAs, (_numOfExtendedPlayCAs==6?0:1));
			GameAnalyticsReporter.LogEndRoundEvent((GetScore() == 1), IsGuidedGameplay, NumOfSlips);
            
			// These counters reset here so the next round starts from zero; NumOfWAs is not
			// touched in this method.
			_numOfCAs = 0;
			_numOfExtendedPlayCAs = 0;
			_isExtendedPlay = false;

			base.EndRound();
		}
        
        protected override void Reset()
        {
            _photoController.Reset();
            
            base.Reset(); //removes all tiles in use

            // Cleared because CreateTiles appends to this list; without clearing, the next round
            // would keep this round's word tiles.
            _finalWordTiles.Clear();
        }
        #endregion BaseGamePlayRound
	}
}
