/*
 * Drives the sound sheet card display: the win or lose sequence, two tutorial walkthroughs, and
 * card earning and clearing forwarded to the view. Each sequence is a float-yielding coroutine
 * timed through the injected coroutine service. A sequence shows the sheet and score scene, moves
 * the camera to the card position, and has the main blurt (blurt 0) jump across earned slots while
 * each card's sound plays between narrator lines. WorldController must be assigned before any of
 * this runs, because its setter hands it to the view and both sides read settings through it.
 * Speaker animation is pulsed by a tagged coroutine, so repeated pulses restart the timer.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.SoundBlaster.Blurts;
using CYDAVIK.Mastery.Reading.SoundBlaster.Gameplay;
using CYDAVIK.Mastery.Reading.SoundBlaster.GameWorld;
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.KrakenIoc.Core.V1;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.SoundSheet
{
    internal class SoundSheetController : Controller<ISoundSheetModel, ISoundSheetView>, ISoundSheetController
    {
        [Inject]
        private IGameCoroutineService _gameCoroutineService;
        /// <summary>
        /// Backing field for WorldController; only the property setter writes it, which keeps the
        /// view's copy in step.
        /// </summary>
        private IGameWorldController _worldController;

        [Inject]
        protected IGameAudioService GameAudioService { get; private set; }

        public IGameWorldController WorldController
        {
            get
            {
                return _worldController;
            }
            set
            {
                _worldController = value;
                // The view reads Settings.TotalSlots through this reference in SetSpeakers and
                // LocateSoundCardTransforms, so assign it before calling either.
                View.WorldController = value;
            }
        }

        private void SetSpeakers(bool on)
        {
            // Kills any pending DisableSpeakers under the same tag first, so a new pulse restarts
            // the countdown instead of an older one switching the speakers off early.
            _gameCoroutineService.KillAll("MSB_SoundSheetSpeakers");

            if (on)
            {
                View.SetSpeakers(true);
                _gameCoroutineService.Run(DisableSpeakers(), "MSB_SoundSheetSpeakers");
            }
            else
            {
                View.SetSpeakers(false);
            }
        }
        /// <summary>
        /// Turns the speakers off after timeToWait seconds, 0.33 by default, completing the pulse
        /// SetSpeakers(true) starts.
        /// </summary>
        private IEnumerator<float> DisableSpeakers(float timeToWait = 0.33f)
        {
            yield return _gameCoroutineService.WaitForSeconds(timeToWait);
            View.SetSpeakers(false);
        }

        public void LocateSoundCardTransforms()
        {
            View.LocateSoundCardTransforms();
        }
        public void ResetTransform()
        {
            View.MyTransform.localPosition = Vector3.zero;
            View.MyTransform.localRotation = Quaternion.identity;
            View.MyTransform.gameObject.SetActive(false);
        }

        /// <summary>
        /// Gets the word's texture from the world's word card and returns the view's new earned
        /// count, or -1 when every slot is already filled.
        /// </summary>
        public int EarnWordCard(string word)
        {
            var tex = WorldController.WordCard.GetTexture(word);
            return View.EarnWordCard(word, tex); ;
        }
        public bool WordsEarnedAtMax()
        {
            return View.WordsEarnedAtMax();
        }

        /// <summary>
        /// Index 0 of SoundSheetBlurts is the main blurt and pairs with spawn location 0; the other
        /// indices belong to the group methods below.
        /// </summary>
        private void ShowMainSoundRoundBlurt()
        {
            WorldController.SoundSheetBlurts[0].SetActive(true);
            WorldController.SoundSheetBlurts[0].Transform.position = WorldController.SoundSheetBlurtSpawnLocation[0].position;
            WorldController.SoundSheetBlurts[0].Transform.rotation = WorldController.SoundSheetBlurtSpawnLocation[0].rotation;
        }
        private void HideMainSoundRoundBlurt()
        {
            WorldController.SoundSheetBlurts[0].SetActive(false);
            // Snaps back to spawn even while hiding, so the offset left by the card jumps does not
            // remain.
            WorldController.SoundSheetBlurts[0].Transform.position = WorldController.SoundSheetBlurtSpawnLocation[0].position;
            WorldController.SoundSheetBlurts[0].Transform.rotation = WorldController.SoundSheetBlurtSpawnLocation[0].rotation;
        }
        private void ShowSoundRoundBlurts()
        {
            // Starts at 1 to skip the main blurt. The bound comes from the spawn locations, so
            // SoundSheetBlurts needs at least as many entries.
            for (int i = 1; i < WorldController.SoundSheetBlurtSpawnLocation.Length; ++i)
            {
                WorldController.SoundSheetBlurts[i].SetActive(true);
                WorldController.SoundSheetBlurts[i].Transform.position = WorldController.SoundSheetBlurtSpawnLocation[i].position;
                WorldController.SoundSheetBlurts[i].Transform.rotation = WorldController.SoundSheetBlurtSpawnLocation[i].rotation;
            }
        }

        private void HideSoundRoundBlurts()
        {
            for (int i = 1; i < WorldController.SoundSheetBlurtSpawnLocation.Length; ++i)
            {
                WorldController.SoundSheetBlurts[i].SetActive(false);
                WorldController.SoundSheetBlurts[i].Transform.position = WorldController.SoundSheetBlurtSpawnLocation[i].position;
                WorldController.SoundSheetBlurts[i].Transform.rotation = WorldController.SoundSheetBlurtSpawnLocation[i].rotation;
            }
        }

        private void IdleSoundRoundBlurts()
        {
            for (int i = 1; i < WorldController.SoundSheetBlurtSpawnLocation.Length; ++i)
            {
                var blurt = WorldController.SoundSheetBlurts[i];
                // Sets the idle trigger, then calls PlayReset on each non-main blurt.
                blurt.SetSoundRoundTrigger(SoundRoundTriggers.SoundRoundIdleTrigger);
                blurt.PlayReset();
            }
        }
        public void ClearAllWordCards()
        {
            View.ClearAllWordCards();
        }

        public void BlurtJump()
        {
        }
        public void BlurtEnter()
        {
        }

        /// <summary>
        /// Win or lose ending: the win branch celebrates and plays every earned card in order, and
        /// the lose branch narrates the count and encouragement; both end with the main blurt idle.
        /// </summary>
        public IEnumerator<float> SoundRoundSequence()
        {
            View.MyTransform.gameObject.SetActive(true);
            WorldController.ScoreCardScene.gameObject.SetActive(true);
            WorldController.GetMainCamera.GetComponent<CameraController>().SetPosition(CameraController.Position.Card);

            ShowMainSoundRoundBlurt();
            // The win branch runs when WordsEarned reaches CardPassThreshold; anything below it
            // takes the lose branch.
            if (View.WordsEarned >= WorldController.Settings.CardPassThreshold)
            {
                ShowSoundRoundBlurts();
                IdleSoundRoundBlurts();
                WorldController.SoundSheetBlurts[0].SetSoundRoundTrigger(SoundRoundTriggers.SoundRoundIdleTrigger);
                yield return _gameCoroutineService.WaitForSeconds(1f);

                yield return WorldController.WaitUntilSoundDone(WorldController.Settings.NarratorVoKeys.YouFilledInAllTheCards);
                yield return _gameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(2f));
                // Started without being awaited, so the other blurts animate while the
                // AndWonTheGame line plays.
                _gameCoroutineService.Run(SoundRoundBlurtActions(), "SoundRoundActions");
                yield return WorldController.WaitUntilSoundDone(WorldController.Settings.NarratorVoKeys.AndWonTheGame);
                yield return _gameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1.75f));
                GameAudioService.Play(WorldController.Settings.SfxKeys.WinBlurts);
                yield return _gameCoroutineService.WaitForSeconds(1f);

                // The int overload of Random.Range excludes its max, so this picks a valid index
                // from 0 to Length-1.
                int voicedCongrats = UnityEngine.Random.Range(0, WorldController.Settings.NarratorVoKeys.Congrats.Length);
                WorldController.SoundSheetBlurts[0].SetSoundRoundTrigger(SoundRoundTriggers.SoundRoundLittleDanceTrigger);
                yield return WorldController.WaitUntilSoundDone(WorldController.Settings.NarratorVoKeys.Congrats[voicedCongrats]);
                yield return _gameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(2f));

                GameAudioService.Play(WorldController.Settings.NarratorVoKeys.HitIt);
                yield return _gameCoroutineService.WaitForSeconds(0.5f);

                WorldController.SoundSheetBlurts[0].SetSoundRoundTrigger(SoundRoundTriggers.SoundRoundIdleTrigger);

                // Captured before the jumps so the blurt can rotate back to it after each landing.
                Quaternion initialOrientation = WorldController.SoundSheetBlurts[0].Transform.rotation;

                int totalSlots = View.GetNumberOfSlots();
                // The turn happens at slot index 2 on a 5-slot sheet and at index 3 otherwise.
                int indexToDoTurnOn = totalSlots == 5 ? 2 : 3;
                for (int i = 0; i < View.WordsEarned; ++i)
                {
                    // An empty word marks the first unfilled slot and ends the walk.
                    if (View.SoundSheetCardWords[i] == "")
                        break;

                    WorldController.SoundSheetBlurts[0].SetSoundRoundTrigger(SoundRoundTriggers.SoundRoundHappyJumpTrigger);
                    yield return _gameCoroutineService.WaitForSeconds(0.3f);

                    if (i == indexToDoTurnOn)
                    {
                        // The target 2*pos - cardPos mirrors the card through the blurt, so the
                        // blurt faces away from the card; e.g. pos (1,0,0) and card (3,0,0) give
                        // target (-1,0,0).
                        WorldController.SoundSheetBlurts[0].Transform.DOLookAt(2f * WorldController.SoundSheetBlurts[0].Transform.position - View.SoundSheetCardTransforms[i].position, 0.2f, AxisConstraint.None);
                    }
                    // One hop of height 0.02 lasting 0.5 s; the wait below matches that duration
                    // so the push starts on landing.
                    WorldController.SoundSheetBlurts[0].Transform.DOJump(View.SoundSheetCardTransforms[i].position, 0.02f, 1, 0.5f);
                    yield return _gameCoroutineService.WaitForSeconds(0.5f);

                    WorldController.SoundSheetBlurts[0].Transform.DORotateQuaternion(initialOrientation, 0.25f);

                    // Each card pulses the speakers and fires the slot animator's "Push" trigger.
                    SetSpeakers(true);
                    View.SoundSheetCardTransforms[i].GetComponent<Animator>().SetTrigger("Push");

                    if (View.SoundSheetCardWords[i] != "bonus")
                    {
                        // The key is CardSfxFormat with the word appended; the sound is started
                        // without waiting, so cards follow on each 0.8 s jump cycle.
                        GameAudioService.Play(WorldController.Settings.CardSfxKeys.CardSfxFormat + View.SoundSheetCardWords[i]);
                    }
                    else
                    {
                        // Fills BonusSfxFormat's placeholder with a random number from 1 to
                        // TotalBonusSfx, e.g. 1, 2 or 3 when the total is 3.
                        GameAudioService.Play(string.Format(WorldController.Settings.CardSfxKeys.BonusSfxFormat, UnityEngine.Random.Range(0, WorldController.Settings.CardSfxKeys.TotalBonusSfx) + 1));
                    }
                }

                yield return _gameCoroutineService.WaitForSeconds(2f);
            }
            else//lose
            {
                yield return _gameCoroutineService.WaitForSeconds(1f);
                // A count of 1 gets no suffix, and 0 or 3 get "s"; XCards is formatted with the
                // count and this suffix.
                bool plural = View.WordsEarned != 1;

                yield return WorldController.WaitUntilSoundDone(string.Format(WorldController.Settings.NarratorVoKeys.XCards, View.WordsEarned, plural ? "s" : ""));
                yield return _gameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1.5f));
                yield return WorldController.WaitUntilSoundDone(WorldController.Settings.NarratorVoKeys.GoodTry);
                yield return _gameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1f));
                yield return WorldController.WaitUntilSoundDone(WorldController.Settings.NarratorVoKeys.ButYouDidntWinThisTime);
                yield return _gameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(2f));
                yield return WorldController.WaitUntilSoundDone(WorldController.Settings.NarratorVoKeys.KeepPracticingYoullGetBetter);
                yield return _gameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(2f));
            }

            // Both branches end here with the main blurt idle and a 1 s pause.
            WorldController.SoundSheetBlurts[0].SetSoundRoundTrigger(SoundRoundTriggers.SoundRoundIdleTrigger);
            yield return _gameCoroutineService.WaitForSeconds(1f);
        }
        private IEnumerator<float> SoundRoundBlurtActions()
        {
            for (int i = 1; i < WorldController.SoundSheetBlurts.Length; ++i)
            {
                // Even indices get the happy jump and odd indices the little dance, each started
                // 0.08 s after the previous one.
                WorldController.SoundSheetBlurts[i].SetSoundRoundTrigger(i % 2 == 0 ? SoundRoundTriggers.SoundRoundHappyJumpTrigger : SoundRoundTriggers.SoundRoundLittleDanceTrigger);
                yield return _gameCoroutineService.WaitForSeconds(0.08f);
            }

            yield return 1f;
        }
        /// <summary>
        /// Practice walkthrough: shows the sheet, has the main blurt demonstrate slot 0 and waits
        /// for its sound, plays the fill-in narration, then hides the sheet, score scene and blurt
        /// and restores the default camera.
        /// </summary>
        public IEnumerator<float> PracticeTutorialSequence()
        {
            View.MyTransform.gameObject.SetActive(true);
            WorldController.ScoreCardScene.gameObject.SetActive(true);
            WorldController.GetMainCamera.GetComponent<CameraController>().SetPosition(CameraController.Position.Card);

            ShowMainSoundRoundBlurt();
            yield return _gameCoroutineService.WaitForSeconds(0.75f);

            // Runs a single pass at index 0 and is skipped when slot 0 has no earned word.
            for (int i = 0; i <= 0; ++i)
            {
                if (View.SoundSheetCardWords[i] == "")
                    break;

                WorldController.SoundSheetBlurts[0].SetAnimatorTrigger("Tap");
                yield return _gameCoroutineService.WaitForSeconds(0.3f);
                WorldController.SoundSheetBlurts[0].Transform.DOJump(View.SoundSheetCardTransforms[i].position, 0.02f, 1, 0.5f);
                yield return _gameCoroutineService.WaitForSeconds(0.5f);

                SetSpeakers(true);
                View.SoundSheetCardTransforms[i].GetComponent<Animator>().SetTrigger("Push");

                if (View.SoundSheetCardWords[i] != "bonus")
                {
                    // Unlike the win sequence, this waits for the card sound to finish before the
                    // 2 s pause.
                    yield return WorldController.WaitUntilSoundDone(WorldController.Settings.CardSfxKeys.CardSfxFormat + View.SoundSheetCardWords[i]);
                }
                else
                {
                    yield return WorldController.WaitUntilSoundDone(string.Format(WorldController.Settings.CardSfxKeys.BonusSfxFormat, UnityEngine.Random.Range(0, WorldController.Settings.CardSfxKeys.TotalBonusSfx) + 1));
                }
                yield return _gameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(2f));
            }

            yield return _gameCoroutineService.WaitForSeconds(1f);
            yield return WorldController.WaitUntilSoundDone(WorldController.Settings.NarratorVoKeys.FillInAllTheSlotsToPlayAllTheSoundsAndWin);
            yield return _gameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(5f));
            HideMainSoundRoundBlurt();
            WorldController.ScoreCardScene.gameObject.SetActive(false);
            WorldController.GetMainCamera.GetComponent<CameraController>().SetPosition(CameraController.Position.Default);
            View.MyTransform.gameObject.SetActive(false);
            yield return 0f;
        }

        /// <summary>
        /// Bonus walkthrough, the same shape as the practice one, with three differences: the push
        /// fires before the speaker pulse, a bonus sound is not awaited, and an extra narrator line
        /// precedes the fill-in narration.
        /// </summary>
        public IEnumerator<float> BonusTutorialSequence()
        {
            View.MyTransform.gameObject.SetActive(true);
            WorldController.ScoreCardScene.gameObject.SetActive(true);
            WorldController.GetMainCamera.GetComponent<CameraController>().SetPosition(CameraController.Position.Card);

            ShowMainSoundRoundBlurt();
            yield return _gameCoroutineService.WaitForSeconds(0.75f);

            for (int i = 0; i <= 0; ++i)
            {
                if (View.SoundSheetCardWords[i] == "")
                    break;

                WorldController.SoundSheetBlurts[0].SetAnimatorTrigger("Tap");
                yield return _gameCoroutineService.WaitForSeconds(0.3f);
                WorldController.SoundSheetBlurts[0].Transform.DOJump(View.SoundSheetCardTransforms[i].position, 0.02f, 1, 0.5f);
                yield return _gameCoroutineService.WaitForSeconds(0.5f);

                View.SoundSheetCardTransforms[i].GetComponent<Animator>().SetTrigger("Push");
                SetSpeakers(true);

                if (View.SoundSheetCardWords[i] != "bonus")
                {
                    yield return WorldController.WaitUntilSoundDone(WorldController.Settings.CardSfxKeys.CardSfxFormat + View.SoundSheetCardWords[i]);
                }
                else
                {
                    // Started without waiting; the fixed 2 s wait below is the only pause after
                    // it.
                    GameAudioService.Play(string.Format(WorldController.Settings.CardSfxKeys.BonusSfxFormat, UnityEngine.Random.Range(0, WorldController.Settings.CardSfxKeys.TotalBonusSfx) + 1));
                }
                yield return _gameCoroutineService.WaitForSeconds(2f);
            }
            yield return WorldController.WaitUntilSoundDone(WorldController.Settings.NarratorVoKeys.EarnMoreWordCardsAsYouPlayTheGame);
            yield return _gameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(3f));
            yield return WorldController.WaitUntilSoundDone(WorldController.Settings.NarratorVoKeys.FillInAllTheSlotsToPlayAllTheSoundsAndWin);
            yield return _gameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(5f));
            HideMainSoundRoundBlurt();
            WorldController.ScoreCardScene.gameObject.SetActive(false);
            WorldController.GetMainCamera.GetComponent<CameraController>().SetPosition(CameraController.Position.Default);
            View.MyTransform.gameObject.SetActive(false);
            yield return 0f;
        }
    }
}
