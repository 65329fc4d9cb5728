/*
 * A generic base class for a game scene's controller. On Setup it runs a fixed list of
 * promise-returning steps: it saves and sets lighting, starts the API game session, loads audio
 * mixers and sound banks, and wires the back button and inactivity handling. It then calls the
 * subclass's SetupGame, hides the loading screen and calls StartGame, and any failing step ends in
 * the error screen. Back-button events drive pause, resume and ending, and OnActivityEnd logs the
 * end, hands off to EndGameSession and disposes.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.GameSdk.V1.Entities;
using CYDAVIK.GameSdk.V1.Events;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.JsonServices.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Activities;
using CYDAVIK.Mastery.Reading.Activities.Payloads;
using CYDAVIK.Mastery.Reading.ActivityErrorScreen;
using CYDAVIK.Mastery.Reading.BackButton;
using CYDAVIK.Mastery.Reading.Features;
using CYDAVIK.Mastery.Reading.HelpingHand.Interfaces;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using CYDAVIK.Mastery.Reading.LoadingScreen;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.ContentLoading;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Shared.V1.GameSession;
using CYDAVIK.Mastery.Reading.Shared.V1.Inactivity;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using DG.Tweening;
using CYDAVIK.SpruceMVC.Unity.KrakenIoc;
using UnityEngine;
using UnityEngine.Rendering;
using AmbientMode = UnityEngine.Rendering.AmbientMode;
using AudioMixer = UnityEngine.Audio.AudioMixer;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Game
{
    /// <summary>
    /// TGameplaySettings supplies the sound bank keys through Settings, and TGameData is the
    /// payload type taken from the start-activity response or from a level JSON.
    /// </summary>
    public abstract class GameplayController<TGameplaySettings, TGameData> : EntityComponent<TGameplaySettings> where TGameplaySettings : IGameplaySettings where TGameData : IGameDataPayload
    {
        [Inject]
        protected ILoadingScreenService LoadingScreenService;

        [Inject]
        protected IActivityErrorScreenService ActivityErrorScreenService;
        
        [Inject]
	    protected IInjector Injector { get; private set; }
	    
	    [Inject]
	    protected IGameSessionService GameSessionService { get; private set; }
	    
	    [Inject]
	    protected IContentFactory ContentFactory { get; private set; }

	    [Inject]
	    protected IFeatureInvocationFacade _featureInvocationFacade;
	    
	    [Inject]
	    protected IEntityFactory EntityFactory { get; private set; }
	    
	    [Inject]
	    protected IContainer Container { get; private set; }
	    
	    [Inject]
	    protected IContentLoadingService ContentLoadingService { get; private set; }

	    [Inject]
	    protected IGameSoundBankLocator GameSoundBankLocator { get; private set; }

	    [Inject]
		protected IGameAudioService GameAudioService { get; private set; }
		
		[Inject]
		protected IWaitPromiseService WaitPromiseService { get; private set; }

        [Inject]
        protected IInactivityService InactivityService { get; private set; }

        [Inject]
        protected IJsonService JsonService { get; private set; }

        [Inject]
        protected IReadingActivityService _activityService;
        
        [Inject]
        protected IBackButtonService BackButton { get; private set; }
        [Inject]
        protected IGameCoroutineService GameCoroutineService { get; private set; }
        [Inject]
        protected IHelpingHandService HelpingHand { get; private set; }
        
        [Inject]
	    protected ILearningAnalyticsService LearningAnalyticsService { get; private set; }

	    [Inject]
	    protected IGameSdkSettings _gameSdkSettings;
	    
	    [Inject]
	    protected ILogService _logService;

	    protected IContentSetPayload ContentSet { get; private set; }

	    /// <summary>
	    /// Set by OnActivityStarted from the API response, or by SetLevelData.
	    /// </summary>
	    protected TGameData GameData { get; private set; }

	    /// <summary>
	    /// Nullable and starting at 0; the value is passed as-is to the end-of-activity analytics
	    /// log.
	    /// </summary>
	    protected int? Score
	    {
		    get => _score;
		    set => _score = value;
	    }

	    /// <summary>
	    /// Subclasses fill this list; OnPause disables the animators in it that are currently
	    /// enabled.
	    /// </summary>
	    protected List<Animator> AnimatorsToPause = new List<Animator>();
	    
	    /// <summary>
	    /// Holds the animators this controller turned off at the last pause, so that resuming
	    /// re-enables just those.
	    /// </summary>
	    private List<Animator> _animatorsToResume = new List<Animator>();
	    
	    private int? _score = 0;
	    
	    
	    /// <summary>
	    /// The ambient mode and color are captured here before ApplyLightSettings overwrites them.
	    /// </summary>
	    private AmbientMode _prevAmbientMode;
	    
	    private Color _prevAmbientColor;

	    protected abstract IPromise SetupGame();

	    protected abstract IPromise StartGame();

	    protected abstract void EndGameSession(GameEndedEventArgs quitArgs);

	    /// <summary>
	    /// The promise from SetupAsync is not returned; its failures are handled by the Catch
	    /// inside it.
	    /// </summary>
	    public override void Setup(TGameplaySettings entityComponentSettings)
        {
            base.Setup(entityComponentSettings);

            SetupAsync();
        }

        protected IPromise SetupAsync ()
        {
	        // Only the first content set of the scene payload is used, so that list needs at least
	        // one entry.
	        ContentSet = Entity.Scene.ScenePayload.ContentSets[0];

            // Order matters here: lighting is saved before it is overwritten, and the loading
            // screen is hidden immediately before StartGame.
            List<Func<IPromise>> setupFuncs = new List<Func<IPromise>>
            {
                SavePreviousLightingSettings,
                ApplyLightSettings,
                StartGameSession,
                SetupAudioMixers,
                SetupSounds,
                SetupBackButton,
                SetupInactivityService, 
                SetupGame,
                HideLoadingScreen,
                StartGame
            }; 

			// A failure in any step goes to OnFailedToLoadGame.
			return PromiseUtilities.Sequence(setupFuncs).Catch(OnFailedToLoadGame);
        }
        
        private IPromise SetupSounds ()
        {
	        List<IPromise> loadSoundBankPromises = new List<IPromise>();

	        // Each key K becomes the bundle "K-SoundBank", so "Forest" gives "Forest-SoundBank".
	        // The payload is cached under the key before LoadBank is asked to load it.
	        foreach (string soundBankKey in Settings.SoundBankKeys)
	        {
		        string assetBundleName = soundBankKey + "-SoundBank";
		        IContentItemPayload soundBankPayload = new RuntimeContentItemPayload(assetBundleName, assetBundleName, soundBankKey, "AssetBundle");
		        
		        GameSoundBankLocator.CacheContentItem(soundBankKey, soundBankPayload);
		        loadSoundBankPromises.Add(GameSoundBankLocator.LoadBank(soundBankKey));
	        }
            
	        // Having no keys is not an error; setup continues with an already resolved promise.
	        if (loadSoundBankPromises.Count == 0)
	        {
		        Debug.Log("no sound banks to load");
		        return Promise.Resolved();
	        }

	        return PromiseUtilities.All(loadSoundBankPromises);
        }
        
        private IPromise SetupAudioMixers()
        {
		    List<IPromise> loadAudioMixerPromises = new List<IPromise>();
		    
		    // Loads one mixer per GameAudioOutputChannel value, from a bundle named "AudioMixer-"
		    // plus the value's name, and chains each loaded mixer to OnAudioMixerLoaded along with
		    // its channel.
		    foreach (GameAudioOutputChannel audioOutputChannel in EnumUtilities.EnumerateValues<GameAudioOutputChannel>())
		    {
		    	string bundlekey = $"AudioMixer-{audioOutputChannel}";
				IContentItemPayload payload = new RuntimeContentItemPayload(bundlekey, bundlekey, "AudioMixers", "AssetBundle");
			    loadAudioMixerPromises.Add(ContentFactory.Load<AudioMixer>(payload).Chain(OnAudioMixerLoaded, audioOutputChannel));
		    }

		    // This is reached only if the enum has no values, in which case setup fails.
		    if (loadAudioMixerPromises.Count == 0)
		    {
				LogService.Fatal("No AudioMixers loaded!");
			    return Promise.Failed(new Exception("No AudioMixers loaded!"));
		    }

			Promise allMixersPromise = new Promise();
			allMixersPromise.All(loadAudioMixerPromises);
			return allMixersPromise;
        }

        /// <summary>
        /// Binds the mixer to the channel that Chain passed along.
        /// </summary>
        private IPromise OnAudioMixerLoaded (AudioMixer audioMixer, GameAudioOutputChannel channel)
        {
	        GameAudioService.BindAudioMixer(channel, audioMixer);
	        return Promise.Resolved();
        }

        /// <summary>
        /// The start-activity analytics entry is logged only after the API session has started.
        /// </summary>
        protected virtual IPromise StartGameSession()
        {
	        return StartAPIGameSession().Then(() =>
	        {
		        LearningAnalyticsService.LogStartActivity(ActivityType.Game);
	        });
        }

        /// <summary>
        /// Wraps the service call in a new promise: OnActivityStarted resolves it after storing
        /// GameData, and OnActivityStartException fails it with the original exception.
        /// </summary>
        protected IPromise StartAPIGameSession ()
        {
	        IPromise activityStartedPromise = new Promise();

	        GameSessionService.StartGame<TGameData>(ActivityType.Game).Then<IPromise>((ReadingActivityStartResponse<TGameData> response, IPromise promise) =>
	        {
		        OnActivityStarted(response, promise);
	        }, activityStartedPromise).Catch((exception) =>
	        {
		        OnActivityStartException(exception, activityStartedPromise);
	        });

	        return activityStartedPromise;
        }
        
        protected void OnActivityStartException(Exception exception, IPromise activityStartedPromise)
        {
	        Debug.LogError("Start-Activity API call failed. Check that:\n1) This CID is setup to receive Start-Activity calls (confirm with API team).\n2) The deserialization structure matches the response payload received.");
	        activityStartedPromise.Fail(exception);
        }
        
        protected void OnActivityStarted(ReadingActivityStartResponse<TGameData> response, IPromise activityStartedPromise)
        {
	        GameData = response.GameData;
	        activityStartedPromise.Resolve();
        }

        /// <summary>
        /// An alternative to the API response: replaces GameData with the text of a TextAsset,
        /// deserialized by JsonService.
        /// </summary>
        protected void SetLevelData(TextAsset levelDataJson)
        {
	        GameData = JsonService.Deserialize<TGameData>(levelDataJson.text);
        }
        
        /// <summary>
        /// Handlers are attached after Initialize resolves: back pauses, cancel and no resume, and
        /// yes ends the activity as a cancel.
        /// </summary>
        protected virtual IPromise SetupBackButton()
        {
	        return BackButton.Initialize(MenuType.Game, Entity.Scene.GameObject.transform).Then(() =>
	        {
		        BackButton.BackButtonSelected += OnPause;
		        BackButton.CancelButtonSelected += OnResume;
		        BackButton.NoButtonSelected += OnResume;
		        BackButton.YesButtonSelected += () => OnActivityEnd(GameEndType.Cancel);
	        });
        }

        /// <summary>
        /// By default this step resolves at once without touching InactivityService.
        /// </summary>
        protected virtual IPromise SetupInactivityService()
        {
	        return Promise.Resolved();
        }

        /// <summary>
        /// Hides the loading screen synchronously and resolves immediately.
        /// </summary>
        protected IPromise HideLoadingScreen()
        {
	        LoadingScreenService.ShowScreen(false, null, "");
            return Promise.Resolved();
        }

        private IPromise SavePreviousLightingSettings()
        {
	        _prevAmbientMode = RenderSettings.ambientMode;
	        _prevAmbientColor = RenderSettings.ambientLight;
	        return Promise.Resolved();
        }

        protected void SetAmbientLighting(Color lightColor, AmbientMode ambientMode = AmbientMode.Flat)
        {
	        RenderSettings.ambientMode = ambientMode;
	        RenderSettings.ambientLight = lightColor;
        }
        
        /// <summary>
        /// Expects hex without a leading '#', so "FF8000" is parsed as "#FF8000"; if parsing fails,
        /// it logs and still applies whatever value the parse left in color.
        /// </summary>
        protected void SetAmbientLighting(string colorHex, AmbientMode ambientMode = AmbientMode.Flat)
        {
	        Color color = new Color();
	        if (!ColorUtility.TryParseHtmlString("#" + colorHex, out color))
	        {
		        Debug.LogError("Failed to parse hex color: " + colorHex);
	        }
                
	        SetAmbientLighting(color, ambientMode);
        }
        
        /// <summary>
        /// Clears the custom reflection and sets flat black ambient light with zero ambient and
        /// reflection intensity.
        /// </summary>
        private IPromise ApplyLightSettings()
        {
	        RenderSettings.customReflection = null;
	        
	        RenderSettings.ambientMode = AmbientMode.Flat;
	        RenderSettings.ambientLight = Color.black;
	        RenderSettings.ambientIntensity = 0;
	        RenderSettings.reflectionIntensity = 0;

	        return Promise.Resolved();
        }

        /// <summary>
        /// Restores only the mode and color saved by SavePreviousLightingSettings; intensities and
        /// the custom reflection keep their current values.
        /// </summary>
        private void ResetLighting()
        {
	        RenderSettings.ambientMode = _prevAmbientMode;
	        RenderSettings.ambientLight = _prevAmbientColor;
        }

        /// <summary>
        /// Logs a fatal message, reports an ERROR-severity activity error with the same message,
        /// and shows the error popup.
        /// </summary>
        protected void OnFailedToLoadGame(Exception exception)
        {
	        string errorMessage = "Game failed to load: " + exception.Message;
	        _logService.Fatal(errorMessage);
	        _activityService.ReportError(ErrorSeverity.ERROR, errorMessage, "", null);
	        ActivityErrorScreenService.ShowPopup(true);
        }

        /// <summary>
        /// Only animators that are enabled at pause time are recorded, so an animator that was
        /// already disabled stays disabled after OnResume. The inactivity timer, audio, coroutines,
        /// DOTween tweens and the helping hand are paused as well.
        /// </summary>
        public virtual void OnPause()
        {
        	LearningAnalyticsService.LogPause(true);
	        
            _animatorsToResume.Clear();

            foreach (Animator animator in AnimatorsToPause)
            {
                if (animator.enabled)
                {
                    animator.enabled = false;
                    _animatorsToResume.Add(animator);
                }
            }

            InactivityService.PauseTimer(true);
            GameAudioService.PauseAll();
            GameCoroutineService.PauseAll();
            DOTween.PauseAll();
            HelpingHand.Pause();
        }

        /// <summary>
        /// Mirrors OnPause: re-enables the recorded animators, empties the list and resumes the
        /// same services.
        /// </summary>
        public virtual void OnResume()
        {
	        LearningAnalyticsService.LogPause(false);
            foreach (Animator animator in _animatorsToResume)
            {
                animator.enabled = true;
            }
            
            _animatorsToResume.Clear();
            
            InactivityService.PauseTimer(false);
            GameAudioService.ResumeAll();
            GameCoroutineService.ResumeAll();
            DOTween.PlayAll();
            HelpingHand.Resume();
        }

        /// <summary>
        /// Unity's focus callback; it only logs the change to analytics.
        /// </summary>
        private void OnApplicationFocus(bool focus)
        {
	        LearningAnalyticsService.LogFocus(focus);
        }

        /// <summary>
        /// Logs the end with the current Score, lets the subclass end its session, and then
        /// disposes.
        /// </summary>
        protected virtual IPromise OnActivityEnd(GameEndType quitType)
        {
	        LearningAnalyticsService.LogEndActivity(quitType, Score);
	        EndGameSession(new GameEndedEventArgs(quitType));
	        Dispose();
	        return Promise.Resolved();
        }
        

        /// <summary>
        /// Hides the helping hand and disposes the audio service; OnActivityEnd calls this as its
        /// last step.
        /// </summary>
        public virtual void Dispose()
        {
	        HelpingHand.Hide();
	        GameAudioService.Dispose();
        }
        
    }
}
