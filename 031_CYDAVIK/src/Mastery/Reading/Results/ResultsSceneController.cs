/*
 * Drives the reading results scene. Setup fills the audience of blurts and tiles, shows the
 * activity box and starts the scene's Timeline, which reaches an event trigger partway through.
 * The star-dependent parts (voice-over, star fills, animator values, tickets) wait for the
 * game-end arguments from the transition service, which may already exist or arrive later. Two
 * flags settle that race: whichever comes second, the trigger or the arguments, starts the
 * celebration, and the director pauses if the trigger comes first. Delays are coroutine-backed
 * promises, and the Continue button raises ResultsSceneCompleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.AssetServices.V1.Core;
using CYDAVIK.AssetServices.V1.Interfaces;
using CYDAVIK.CDNServices.V1.Interfaces;
using CYDAVIK.CoroutineServices.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Activities;
using CYDAVIK.Mastery.Reading.Activities.Payloads;
using CYDAVIK.Mastery.Reading.Games;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Mastery.Reading.TransitionServices;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Core;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Random = UnityEngine.Random;

namespace CYDAVIK.Mastery.Reading.Results
{
    public class ResultsSceneController : Controller<IResultsSceneView>, IResultsSceneController
    {
        [Inject] private IRemoteAssetService _remoteAssetService;
        [Inject] private ICDNService _cdnService;
        [Inject] private ICDNRequestFactory _cdnRequestFactory;
        [Inject] private ILogService _logService;
        [Inject] private IReadingTransitionService _transitionService;
        [Inject] private IAnimatedTextureFactory _animatedTextureFactory;
        [Inject] private IShadowFactory _shadowFactory;
        [Inject] private IReadingActivityService _activityService;
        [Inject] private ICoroutineService _coroutineService;
        
        public event Action ResultsSceneCompleted;
        
        private PlayableDirector _director;
        private TileSetupInfo _tilesSetupInfo;
        private BlurtSetupInfo _blurtSetupInfo;
        /// <summary>
        /// Stays true from StartTimeline until CatchGameEndEventArgs runs; while it is true,
        /// WaitForGameEndEventArgs pauses the director.
        /// </summary>
        private bool _stillWaitingForEndEventArgs = true;
        /// <summary>
        /// Zero until FinishTimelineSetup copies it from the scoring results; the voice-over, star,
        /// animator and cheer steps all read it.
        /// </summary>
        private int _starsEarned = 0;
        private List<IShadowController> _shadowControllers = new List<IShadowController>();
        private List<IAnimatedTextureController> _animatedTextureControllers = new List<IAnimatedTextureController>();
        /// <summary>
        /// Animators gathered in SetupAudience from the activated locator parents; they are driven
        /// for the look-up, the celebration values and the celebrate triggers.
        /// </summary>
        private List<Animator> _characterAnimators = new List<Animator>();
        /// <summary>
        /// Set by the first trigger callback so later hits are ignored; CatchGameEndEventArgs reads
        /// it to decide whether it must start the celebration itself.
        /// </summary>
        private bool _didHitEventTriggerCallback;
        /// <summary>
        /// The cheer chosen by star count in CelebrateStars; FadeBlurtCelebration changes this
        /// source's volume.
        /// </summary>
        private AudioSource _blurtCelebrationSFX;

        /// <summary>
        /// Order matters. The setup infos must be stored before SetupAudience reads them, and the
        /// timeline must be playing before the end arguments are handled, because
        /// CatchGameEndEventArgs edits and resumes the director. The returned promise is already
        /// resolved, while box loading and the timeline carry on afterwards.
        /// </summary>
        public IPromise Setup(ReadingActivityStartResponse activityStartResponse, TileSetupInfo tileSetupInfo, BlurtSetupInfo blurtSetupInfo, ShadowSetupInfo shadowSetupInfo)
        {
            _blurtSetupInfo = blurtSetupInfo;
            _tilesSetupInfo = tileSetupInfo;

            _shadowFactory.Setup(View.ResultsScenePrefab.transform, shadowSetupInfo);

            // Resetting to an empty delegate lets LeaveResultsScene fire it without a null check;
            // any handler added before Setup is dropped.
            ResultsSceneCompleted = () => { };

            SetupAudience(ResultSceneType.Mixed);
            SetupGameBox(activityStartResponse);
            StartTimeline();

            // When the arguments already exist, the star setup runs now; otherwise the handler
            // waits for the transition service's event.
            if (_transitionService.EndEventArgs != null)
            {
                CatchGameEndEventArgs(_transitionService.EndEventArgs, _transitionService.IsForcingCID);
            }
            else
            {
                _transitionService.OnGameEndComplete += CatchGameEndEventArgs;
            }
            
            return Promise.Resolved();
        }

        private void FinishTimelineSetup(ReadingGameEndEventArgs gameEndArgs)
        {
            // Must be set before the steps below, because each of them reads _starsEarned.
            _starsEarned = gameEndArgs.AdaptiveScoringResults.StarsEarned;

            SetupVO();
            SetupStars();
            SetupCharacterCelebration();
            SetupTicketMachine(gameEndArgs);
        }

        private void SetupGameBox(ReadingActivityStartResponse startPayload)
        {
            // Without activity data there is no box to show, so the rest of the method is skipped.
            if (startPayload == null || startPayload.ActivityInfo == null)
            {
                View.HideActivityBox();
                return;
            }
            
            ActivityDataPayload payload = startPayload.ActivityInfo as ActivityDataPayload;

            ActivityType activityType = payload.ActivityType;
            View.ShowActivityBox(activityType);
            WaitForSeconds(0.5f).Then(View.BoxFallSFX.Play);
            
            // The load has two steps: the CDN resolves the box texture URL under
            // GameAssets/Textures, then the remote asset service downloads the texture. A failure
            // at either step reaches the Catch handler.
            ICDNRequest request = _cdnRequestFactory.Create("GameAssets/Textures",
                payload.ActivityBoxTextureUrl);
            
            _cdnService.GetUrl(request)
                .Chain(OnActivityImageUrlFound)
                .Catch(OnActivityImageLoadException);
            
            _shadowFactory.Create(View.ActiveActivityBox, "GameBox", false);
        }

        /// <summary>
        /// Any failure in the box texture chain is logged as fatal and reported to the activity
        /// service, and the box is hidden.
        /// </summary>
        private void OnActivityImageLoadException(Exception exception)
        {
            string message = $"ActivityImage failed to load. Exception: {exception}";
            _logService.Fatal(message);
            _activityService.ReportError(ErrorSeverity.ERROR, message);
            View.HideActivityBox();
        }

        private IPromise OnActivityImageUrlFound(Uri activityImageUri)
        {
            RemoteAssetRequest textureAssetRequest = new RemoteAssetRequest(activityImageUri);
            return _remoteAssetService.RequestTexture(textureAssetRequest)
                                      .Chain(OnActivityImageLoaded);
        }

        private IPromise OnActivityImageLoaded(Texture2D activityImage)
        {
            View.SetBoxTexture(activityImage);

            return Promise.Resolved();
        }
        
        private void SetupVO()
        {
            // With three stars the VO_KeepPracticing track is emptied, otherwise VO_GoodJob is;
            // the voice-over track that remains is the one that plays.
            if (_starsEarned == 3)
            {
                SwapAudioClipInTimeline(_director, null, "VO_KeepPracticing");
            }
            else
            {
                SwapAudioClipInTimeline(_director, null, "VO_GoodJob");
            }
        }
        
        private IPromise SetupAudience(ResultSceneType sceneType)
        {
            // Appends each locator child to the view's lists; the tileCount and blurtCount values
            // below come from these lists.
            foreach (Transform locator in View.BlurtLocatorParent.transform.GetChildren())
            {
                View.BlurtPositionLocators.Add(locator);
            }

            foreach (Transform locator in View.TilesLocatorParent.transform.GetChildren())
            {
                View.TilePositionLocators.Add(locator);
            }
            var tileCount = View.TilePositionLocators.Count;
            var blurtCount = View.BlurtPositionLocators.Count;

            switch (sceneType)
            {
                // Each locator's first child is a character, which gets a shadow and a running
                // animated texture. The parents are activated before animators are collected,
                // because GetComponentsInChildren without arguments skips inactive objects.
                case ResultSceneType.Mixed:
                    View.BlurtLocatorParent.SetActive(true);
                    View.TilesLocatorParent.SetActive(true);

                    for (int i = 0; i < tileCount; i++)
                    {
                        SetupShadows(View.TilePositionLocators[i].GetChild(0).gameObject, new ShadowModel(_tilesSetupInfo.SetupData.ShadowViewData));
                        SetupAnimators(View.TilePositionLocators[i].GetChild(0).gameObject, _tilesSetupInfo.SetupData.AnimatedTextureSetupData);
                    }
                    for (int i = 0; i < blurtCount; i++)
                    {
                        SetupShadows(View.BlurtPositionLocators[i].GetChild(0).gameObject, new ShadowModel(_blurtSetupInfo.SetupData.ShadowViewData));
                        SetupAnimators(View.BlurtPositionLocators[i].GetChild(0).gameObject, _blurtSetupInfo.SetupData.AnimatedTextureSetupData);
                    }

                    _characterAnimators.AddRange(View.BlurtLocatorParent.GetComponentsInChildren<Animator>());
                    _characterAnimators.AddRange(View.TilesLocatorParent.GetComponentsInChildren<Animator>());
                    break;
                case ResultSceneType.BlurtsOnly:
                    View.BlurtLocatorParent.SetActive(true);
                    View.TilesLocatorParent.SetActive(false);
                    
                    for (int i = 0; i < blurtCount; i++)
                    {
                        SetupShadows(View.BlurtPositionLocators[i].GetChild(0).gameObject, new ShadowModel(_blurtSetupInfo.SetupData.ShadowViewData));
                        SetupAnimators(View.BlurtPositionLocators[i].GetChild(0).gameObject, _blurtSetupInfo.SetupData.AnimatedTextureSetupData);
                    }
                    
                    _characterAnimators.AddRange(View.BlurtLocatorParent.GetComponentsInChildren<Animator>());
                    break;
                case ResultSceneType.TilesOnly:
                    View.BlurtLocatorParent.SetActive(false);
                    View.TilesLocatorParent.SetActive(true);
                    for (int i = 0; i < tileCount; i++)
                    {
                        SetupShadows(View.TilePositionLocators[i].GetChild(0).gameObject, new ShadowModel(_tilesSetupInfo.SetupData.ShadowViewData));
                        SetupAnimators(View.TilePositionLocators[i].GetChild(0).gameObject, _tilesSetupInfo.SetupData.AnimatedTextureSetupData);
                    }

                    _characterAnimators.AddRange(View.TilesLocatorParent.GetComponentsInChildren<Animator>());
                    break;
            }

            // Two seconds in, each character gets LookUp after its own random 0 to 0.5 s offset,
            // and the look-up sound plays half a second after the two-second mark.
            WaitForSeconds(2f).Then(() =>
            {
                foreach (var anim in _characterAnimators)
                {
                    WaitForSeconds(Random.Range(0f, 0.5f)).Then(() => anim.SetTrigger("LookUp"));
                }
                WaitForSeconds(0.5f).Then(View.BlurtLookUpSFX.Play);
            });

            return Promise.Resolved();
        }
        
        private void SetupShadows(GameObject go, ShadowModel sm)
        {
            // The audience characters (blurts and tiles) stand on round shadows.
            IShadowController SDC = _shadowFactory.Create(go, sm, true);
            // Enabled here and disabled again in Dispose; the list keeps the controllers for that.
            SDC.IsEnabled = true;
            _shadowControllers.Add(SDC);
        }
        
        private void SetupAnimators(GameObject go, AnimatedTextureSetupData sd)
        {
            IAnimatedTextureController ATC = _animatedTextureFactory.Create(go, sd);
            // Started at once and kept so Dispose can release it.
            ATC.Run();
            _animatedTextureControllers.Add(ATC);
        }
        
        private void SetupStars()
        {
            // Each star slot holds the empty star as child 0 and the filled star as child 1.
            foreach (var starTransform in View.StarsParent.transform.GetChildren())
            {
                StarView starView = new StarView(starTransform.GetChild(0).gameObject, starTransform.GetChild(1).gameObject);
                View.StarView.Add(starView);
            }
            
            // Fills the first _starsEarned slots in order; for example, 2 stars fills slots 0 and
            // 1.
            for (int i = 0; i < _starsEarned; i++)
            {
                View.StarView[i].SetFill();
            }
            
            // Mutes the sound tracks for stars not earned. One star empties Star_2 and Star_3, two
            // stars empty Star_3, and any other count leaves all the tracks.
            switch (_starsEarned)
            {
                case 1:
                    SwapAudioClipInTimeline(_director, null, "Star_2");
                    SwapAudioClipInTimeline(_director, null, "Star_3");
                    break;
                case 2:
                    SwapAudioClipInTimeline(_director, null, "Star_3");
                    break;
            }
        }

        private void SetupCharacterCelebration()
        {
            // Animators alternate Version 0, 1, 0 and so on in collection order, so neighbours
            // play different variants. StarCount is zero-based, so 3 stars gives 2.
            bool version = true;
            foreach (var animator in _characterAnimators)
            {
                animator.SetFloat("StarCount", _starsEarned - 1);
                animator.SetFloat("Version", version ? 0 : 1);
                version = !version;
            }
        }
        
        
        private void SetupTicketMachine(ReadingGameEndEventArgs gameEndArgs)
        {
            View.TicketValue.text = gameEndArgs.AdaptiveScoringResults.TicketsEarned.ToString();
            // Removed again in LeaveResultsScene, so the button acts only once.
            View.ContinueButton.onClick.AddListener(LeaveResultsScene);
        }

        private void SetPauseTrigger(bool active)
        {
            // Hooks WaitForGameEndEventArgs onto the first clip of the track named Event Trigger
            // Track. The behaviour is written back to the clip asset, and the graph is then
            // evaluated and rebuilt so the running director uses it.
            foreach (TrackAsset track in (_director.playableAsset as TimelineAsset).GetOutputTracks())
            {
                if (track.name == "Event Trigger Track")
                {
                    TimelineClip clip = track.GetClips().ToList()[0];
                    EventTriggerBehaviour eBehaviour = (clip.asset as EventTriggerAsset).eventTriggerBehaviour;
                    eBehaviour.AssignTrigger(WaitForGameEndEventArgs);
                    (clip.asset as EventTriggerAsset).eventTriggerBehaviour = eBehaviour;
                    _director.Evaluate();
                    _director.RebuildGraph();
                    break; //we find the event trigger track we are looking for and break 
                }
            }
        }
        
        private void WaitForGameEndEventArgs()    //assigned to tigger
        {
            // Only the first call counts; later hits of the trigger return here.
            if (_didHitEventTriggerCallback) return;
            _didHitEventTriggerCallback = true;

            View.DrumRollSFX.Play();
            // If the scores are not in yet, the timeline halts here until CatchGameEndEventArgs
            // resumes it; otherwise the celebration starts at once.
            if (_stillWaitingForEndEventArgs)
            {
                _director.Pause();
            }
            else
            {
                CelebrateStars();
            }
        }

        private void CelebrateStars()
        {
            // Both two-second delays start together. One plays confetti, staggered Celebrate
            // triggers and the cheer; the other swaps the drum roll for the crash.
            WaitForSeconds(2f).Then(() =>
            {
                View.PlayConfetti(_starsEarned);
                foreach (var anim in _characterAnimators)
                {
                    WaitForSeconds(Random.Range(0f, 0.35f)).Then(() => anim.SetTrigger("Celebrate")); //each character should start offest
                }

                // Two and three stars each pick their own cheer; any other count, including 0,
                // uses the 1-star cheer.
                if (_starsEarned == 2)
                    _blurtCelebrationSFX = View.BlurtCheer2StarSFX;
                else if (_starsEarned == 3)
                    _blurtCelebrationSFX = View.BlurtCheer3StarSFX;
                else
                    _blurtCelebrationSFX = View.BlurtCheer1StarSFX;
                
                _blurtCelebrationSFX.Play();
                // After 8 s the cheer fades from its current volume to 0.25 over 1 s.
                _coroutineService.RunCoroutine(FadeBlurtCelebration(.25f, 1f, 8f));
            });

            WaitForSeconds(2f).Then(() =>
            {
                View.DrumRollSFX.Stop();
                View.CrashSFX.Play();
            });
        }

        private IEnumerator<float> FadeBlurtCelebration(float targetVolume, float time, float delay = 0.0f)
        {
            yield return _coroutineService.WaitForSeconds(delay);
            float timeLeft = 0.0f;
            // Fades linearly from the volume at the start; for example, going from 1 to 0.25 over
            // 1 s gives 0.625 at half time. The clamp keeps t at 1 when a frame overshoots.
            float startVolume = _blurtCelebrationSFX.volume;

            while (timeLeft < time)
            {
                timeLeft += Time.deltaTime;
                float t = Mathf.Clamp(timeLeft / time, 0.0f, 1.0f);
                float delta = startVolume + (((targetVolume - startVolume) * t));
                _blurtCelebrationSFX.volume = delta;
                yield return 0;
            }

            // Covers a time of zero or less, where the loop never runs.
            _blurtCelebrationSFX.volume = targetVolume;
        }
        
        /// <summary>
        /// Turns a coroutine delay into a promise that resolves after the given seconds, so delays
        /// can be chained with Then.
        /// </summary>
        private IPromise WaitForSeconds(float seconds)
        {
            IPromise promise = new Promise();
            _coroutineService.RunCoroutine(WaitForSecondsCoroutine(promise, seconds));
            return promise;
        }

        private IEnumerator<float> WaitForSecondsCoroutine(IPromise promise, float time)
        {
            yield return _coroutineService.WaitForSeconds(time);
            promise.Resolve();
        }

        private void CatchGameEndEventArgs(ReadingGameEndEventArgs gameEndArgs, bool shouldForceCID)
        {
            // Unsubscribes first, so the handler runs once whether it was reached directly or
            // through the event.
            _transitionService.OnGameEndComplete -= CatchGameEndEventArgs;
            FinishTimelineSetup(gameEndArgs);
            SetPauseTrigger(false);
            // The trigger already fired and paused the director, so the celebration has to start
            // here. If the trigger comes later, it starts the celebration instead.
            if (_didHitEventTriggerCallback && _stillWaitingForEndEventArgs)  //we already did the trigger callback but now have the args. 
            {
                CelebrateStars();
            }
            _stillWaitingForEndEventArgs = false;
            // Releases any pause set by WaitForGameEndEventArgs.
            _director.Resume();
        }

        private void SwapAudioClipInTimeline(PlayableDirector playable, AudioClip clip, string trackName)
        {
            // Every output track with the given name that is an AudioTrack gets its first clip
            // replaced. A null clip leaves it empty with zero duration, which is how the callers
            // mute tracks.
            foreach (var track in (playable.playableAsset as TimelineAsset).GetOutputTracks())
            {
                if (track.name == trackName)
                {
                    AudioTrack audioTrack = track as AudioTrack;
                    if (audioTrack == null)
                        continue;

                    List<TimelineClip> clips = audioTrack.GetClips().ToList();
                    (clips[0].asset as AudioPlayableAsset).clip = clip;

                    if (clip)
                    {
                        clips[0].duration = clip.length;
                    }
                    else
                    {
                        clips[0].duration = 0;
                    }
                }
            }

            // Evaluate and RebuildGraph make the director use the changed clips; the time read
            // beforehand is written back so playback keeps its position.
            var tempTime = playable.time;
            playable.Evaluate();
            playable.RebuildGraph();
            playable.time = tempTime;
        }

        private void StartTimeline()
        {
            _stillWaitingForEndEventArgs = true;
            // The director must be playing before SetPauseTrigger rebuilds its graph and before
            // CatchGameEndEventArgs can resume it.
            _director = View.ResultsScenePrefab.GetComponent<PlayableDirector>();
            _director.Play();
            SetPauseTrigger(true);
        }

        private void LeaveResultsScene()
        {
            // Fades the current cheer out over 0.25 s while the button animates;
            // ResultsSceneCompleted fires once the animation ends.
            _coroutineService.RunCoroutine(FadeBlurtCelebration(0f, 0.25f, 0.0f));
            View.ContinueButton.onClick.RemoveAllListeners();
            View.ContinueButton.PopOpen(Vector3.one, 1.2f, 0.25f).Then(ResultsSceneCompleted);
        }

        /// <summary>
        /// Disables the shadows and disposes the animated textures created during setup.
        /// </summary>
        public void Dispose()
        {
            foreach (IShadowController shadowController in _shadowControllers)
            {
                shadowController.IsEnabled = false;
            }

            foreach (IAnimatedTextureController animatedTextureController in _animatedTextureControllers)
            {
                animatedTextureController.Dispose();
            }
        }
    }
}
