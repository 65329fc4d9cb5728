/*
 * Runs the song activity as two back-to-back full-screen videos. SetupGame prepares the player and
 * both clips in parallel, then Initialize plays the intro, whose completion starts the song clip.
 * The setup promise resolves once the intro begins and the letterbox is fitted, so StartGame has
 * nothing left to do. Pause, resume and dispose go to the shared video player before the base
 * controller.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Shared.V1.Game;
using CYDAVIK.GameSdk.V1.Events;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.Games.Mastery.Reading.Song.Payloads;
using CYDAVIK.Mastery.Reading.Videos;
using UnityEngine;

namespace CYDAVIK.Games.Mastery.Reading.Song
{
    internal class SongController : GameplayController<SongControllerSettings, SongGameDataPayload>
    {
        [Inject] private VideoPlayer _videoPlayer = null!;

        private const string _videoID = "Song";

        private SongReferences _references = null!;

        [Inject] protected IGameCoroutineService _gameCoroutineService { get; private set; } = null!;

        protected override IPromise SetupGame()
        {
            // SongReferences must sit on the same GameObject as this controller; Initialize and
            // VideoStart depend on it.
            _references = GetComponent<SongReferences>();

            // Initialize chains only after the player is initialized and both clips are prepared.
            return new Promise().All
            (
                new IPromise[]
                {
                    _videoPlayer.Initialize(),
                    _videoPlayer.PrepareVideo("Intro", false, false, 0),
                    _videoPlayer.PrepareVideo(_videoID, false, false, 0)
                }
            ).Chain(Initialize);
        }

        private IPromise Initialize()
        {
            Promise introVideoStartPromise = new();
            Promise introVideoCompletePromise = new();

            // The returned promise tracks only the intro's start; the song clip is started from
            // the intro's completion callback, and its own completion ends the activity as
            // Finished.
            _videoPlayer.Play("Intro", _references.FullScreenVideoScreen, () => VideoStart(introVideoStartPromise), () =>
            {
                _videoPlayer.Play(_videoID, _references.FullScreenVideoScreen, () => VideoStart(introVideoCompletePromise), () => OnActivityEnd(GameEndType.Finished), false, null, false, true);
            }, false, null, false, true);

            return introVideoStartPromise;
        }

        /// <summary>
        /// Coroutine that plays a clip and yields 0 each frame until the completion callback sets
        /// finished; on start it either fits the letterbox to the screen scale or resets that scale
        /// to one.
        /// </summary>
        public IEnumerator<float> PlayVideo(string videoID, Component Screen, Vector2? FrameSize = null, Action Started = null!, bool AdjustAspectRatio = true)
        {
            bool finished = false;

            Action onStarted = () =>
            {
                Vector3 scale = Screen.transform.localScale;
                if (AdjustAspectRatio)
                {
                    _references.LetterBoxHandler.UpdateLetterBox((Vector2)scale);
                }
                else
                {
                    Screen.transform.localScale = Vector3.one;
                }

                Started?.Invoke();
            };

            _videoPlayer.Play(videoID, Screen, onStarted, () => finished = true, false, FrameSize, true, true);

            while (!finished)
            {
                yield return 0f;
            }
        }

        private void VideoStart(IPromise startPromise)
        {
            // Casting the scale to Vector2 drops z; the letterbox is updated before resolving so
            // anything chained on the promise sees the fitted layout.
            Vector2 größe = _references.FullScreenVideoScreen.transform.localScale;
            _references.LetterBoxHandler.UpdateLetterBox(größe);
            startPromise.Resolve();
        }

        private void VideoComplete(IPromise endPromise)
        {
            endPromise.Resolve();
        }

        protected override IPromise StartGame()
        {
            return Promise.Resolved();
        }

        protected override void EndGameSession(GameEndedEventArgs quitArgs)
        {
            // The score payload carries the session's end type alongside the current Score.
            GameSessionService.EndGame<object>(quitArgs, new AdaptiveSimpleScorePayload(quitArgs.EndType, true), Score, false);
        }

        public override void OnPause()
        {
            _videoPlayer.Pause();
            base.OnPause();
        }

        public override void OnResume()
        {
            _videoPlayer.Resume();
            base.OnResume();
        }

        public override void Dispose()
        {
            _videoPlayer.Dispose();
            base.Dispose();
        }
    }
}
