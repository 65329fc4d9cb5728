/*
 * Plays one full-screen video as a reading activity and ends the activity when the video player's
 * end callback runs. SetupGame finds the scene references, initializes and prepares the injected
 * video player, then starts playback, and its promise resolves only once the start callback has
 * sized the letterbox. StartGame has nothing left to do and scoring is off. Pause, resume and
 * dispose are passed on to the video player.
 */
using CYDAVIK.GameSdk.V1.Events;
using CYDAVIK.Games.Mastery.Reading.TeachingVideo.Payloads;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices;
using CYDAVIK.Mastery.Reading.Shared.V1.Game;
using CYDAVIK.Mastery.Reading.Videos;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Games.Mastery.Reading.TeachingVideo
{
    public class TeachingVideoController : GameplayController<TeachingVideoControllerSettings, TeachingVideoGameDataPayload>
    {
        [Inject] private VideoPlayer _videoPlayer = null;

        private const string _videoID = "Video";

        private TeachingVideoReferences _references = null;
        protected override IPromise SetupGame()
        {
            Score = null; //scoring is ignored.

            _references = GetComponent<TeachingVideoReferences>();
            if (_references == null)
            {
                Debug.LogError("Cannot find TeachingVideoReferences!");
            }
            else
            {
                _references.VerifyReferences();
            }

            // Each Chain waits for the previous promise, so the clip under the _videoID key is
            // prepared only on an initialized player and played only once prepared.
            return
            _videoPlayer.Initialize()
                .Chain(() =>
                {
                    return
_videoPlayer.PrepareVideo(_videoID, false, false);
                })
                .Chain(() =>
                {
                    return Initialize();
                });
        }

        private IPromise Initialize()
        {
            Promise promise = new Promise();

            // The promise is handed to the start callback, so callers wait until VideoStart runs
            // rather than until Play returns; the second callback reports a Complete end.
            _videoPlayer.Play(_videoID, _references.FullScreenVideoScreen, () =>
            {
                VideoStart(promise);
            }, () =>
            {
                OnActivityEnd(GameEndType.Complete);
            }, false, null, false, true);

            return promise;
        }

        private void VideoStart(IPromise startPromise)
        {
            // The letterbox is fitted to the screen object's local scale.
            Vector2 size = _references.FullScreenVideoScreen.transform.localScale;
            _references.LetterBoxHandler.UpdateLetterBox(size);
            startPromise.Resolve();
        }
        protected override IPromise StartGame()
        {
            return
Promise.Resolved(); //nothing to do atthe moment
        }

        protected override void EndGameSession(GameEndedEventArgs quitArgs)
        {
            GameSessionService.EndGame<object>(quitArgs, new AdaptiveSimpleScorePayload(quitArgs.EndType, true), Score, false);
        }

        public override void OnPause()
        {
            base.OnPause();
            _videoPlayer.Pause();
        }

        public override void OnResume()
        {
            base.OnResume();
            _videoPlayer.Resume();
        }
        public override void Dispose()
        {
            _videoPlayer.Dispose();
            base.Dispose();
        }
    }
}
