/*
 * Runs one book activity from start to finish. Init stores the settings and callbacks and starts
 * the audio service. It then loads the book JSON, builds one Page per page entry, and loads the
 * carousel, UI and progress meter prefabs. After that it registers for pause, reports the start to
 * analytics and calls StartActivity, which plays the optional intro video, starts the current page
 * and then the music. Pages call back through delegates for navigation, the next button, the
 * progress bar, loading further pages and finishing. Both the carousel's OnComplete and FinishBook
 * run EndActivity, which plays the outro and an optional yes/no follow-up and then invokes the end
 * callback. The _isPlayingVideo flag links PlayVideo's wait loop to the video player callbacks and
 * to pause handling.
 */
using System.Collections.Generic;
using CYDAVIK.ActivityFramework;
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.AudioService;
using CYDAVIK.TemplatesBookPlayer.Analytics;
using CYDAVIK.TemplatesBookPlayer.Data;
using CYDAVIK.TemplatesBookPlayer.Widgets;
using CYDAVIK.TemplatesBookPlayer.Widgets.Navigation.Carousel;
using CYDAVIK.TemplatesBookPlayer.Widgets.UI;
using CYDAVIK.TemplatesCommon.Services;
using CYDAVIK.VideoPlayerService.Data;
using CYDAVIK.VideoPlayerService.Factories;
using CYDAVIK.VideoPlayerService.VideoPlayers;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Zenject;

namespace CYDAVIK.TemplatesBookPlayer
{
    /// <summary>
    /// The <see cref="BookPlayerGameplayController"/> class is the primary class for running the Book Gameplay as of right now.
    /// </summary>
    [DisallowMultipleComponent]
    public class BookPlayerGameplayController : MonoBehaviour
    {
        /// <summary>
        /// These fields are set only in InjectDependencies, and the methods below use them without
        /// null checks, so injection must have happened before Init is called.
        /// </summary>
        private ITemplatesAudioService _templatesAudioService;
        private AudioService.AudioService _audioService;
        private DiContainer _diContainer;
        private BookSettingsContainer _bookSettingsContainer;
        private AddressableLoader _addressableLoader;
        private BookAnalyticsService _bookAnalyticsService;
        private VideoPlayerFactory _videoPlayerFactory;
        private ActivityEvents _activityEvents;

        /// <summary>
        /// The navigation carousel is anchored under this container, while the UI and progress
        /// meter go under _overlayCanvasContainer.
        /// </summary>
        [SerializeField]
        private Transform _screenSpaceCanvasContainer;
        [SerializeField]
        private Transform _overlayCanvasContainer;
        /// <summary>
        /// Video players are created under this prefab's parent, and its
        /// GetComprehensionQuestionResponse decides which follow-up outro video plays.
        /// </summary>
        [SerializeField]
        private QuizComprehensionPrefab _quizComprehensionVideo;

        /// <summary>
        /// Both are set in Init. _toggleBackButton is handed to every Page, and _onActivityEnd is
        /// invoked at the end of EndActivity.
        /// </summary>
        private System.Action<bool> _toggleBackButton;
        private System.Action _onActivityEnd;
        /// <summary>
        /// These stay null until SetupWidgets has loaded their prefabs, so the handlers that use
        /// them depend on Init having finished that step.
        /// </summary>
        private BookUIController _uiController;
        private ProgressMeterController _progressMeter;

        /// <summary>
        /// SetupVideoPlayer replaces this for each intro or outro, and Deinit disposes it and sets
        /// it back to null.
        /// </summary>
        private IVideoPlayer _videoPlayer;

        private CarouselNavigationController _navController;

        /// <summary>
        /// Deserialized in SetupData. It provides the page entries and the intro, outro, follow-up
        /// and music keys.
        /// </summary>
        private BookData _bookData;
        private int _readIterationCount;
        /// <summary>
        /// Set to true by PlayVideo and cleared by the completion and skip callbacks. PlayVideo
        /// waits on it, and HandlePause reads it to decide whether resuming should restart the
        /// video.
        /// </summary>
        private bool _isPlayingVideo;

        /// <summary>
        /// Fade time passed to TransitionToSnapshot when EndActivity mutes the SFX group.
        /// </summary>
        private const float _backgroundMusicFadeTime = 0.5f;

        /// <summary>
        /// Zenject calls this with the resolved instances, and it only stores them.
        /// </summary>
        [Inject]
        private void InjectDependencies(
            ITemplatesAudioService templatesAudioService,
            AudioService.AudioService audioService,
            DiContainer container,
            AddressableLoader addressableLoader,
            BookSettingsContainer bookSettingsContainer,
            BookAnalyticsService bookAnalyticsService,
            VideoPlayerFactory videoPlayerFactory,
            ActivityEvents activityEvents)
        {
            _templatesAudioService = templatesAudioService;
            _audioService = audioService;
            _diContainer = container;
            _addressableLoader = addressableLoader;
            _bookSettingsContainer = bookSettingsContainer;
            _bookAnalyticsService = bookAnalyticsService;
            _videoPlayerFactory = videoPlayerFactory;
            _activityEvents = activityEvents;
        }

        /// <summary>
        /// Initializes the Book Gameplay
        /// </summary>
        /// <param name="bookSettings">The settings of the book being played</param>
        public async UniTask Init(BookSettings bookSettings, System.Action<bool> toggleBackButton, System.Action onActivityEnd)
        {
            // The settings go into the shared container so that later GetVideoURL calls can read
            // them through _bookSettingsContainer.BookSettings.
            _bookSettingsContainer.SetBookSettingsContainer(bookSettings);
            _toggleBackButton = toggleBackButton;
            _onActivityEnd = onActivityEnd;
            _readIterationCount = bookSettings.ReadIterationCount;

            Debug.LogWarning("initializing audio service (this should happen from a more global spot)");
            // Awaited first so the audio service is ready before the intro, the pages or the music
            // use it.
            await _templatesAudioService.Initialize();
            
            // Setup Data
            await SetupData(bookSettings);
            // This must follow SetupData, because _bookData is null until the JSON has been
            // deserialized.
            var pages = CreatePages(_bookData.PagesData);
            
            // Setup Loading In Pages
            await SetupWidgets(pages);
            
            // Setup Video Prefab 
            _quizComprehensionVideo.Initialize(_templatesAudioService);

            // Subscribe to pause event
            _activityEvents.PauseEvent.Register(HandlePause);

            // A null Mode is reported as an empty string, and the numeric ids are passed as
            // strings.
            _bookAnalyticsService.StartActivity(bookSettings.CID, bookSettings.Mode ?? "", bookSettings.ModuleId.ToString(), bookSettings.NodeId.ToString());

            // Start
            StartActivity();
        }

        /// <summary>
        /// Loads the text asset through Addressables directly rather than through
        /// _addressableLoader, then parses it with Newtonsoft. A missing key or malformed JSON
        /// throws here and stops Init before any widget exists.
        /// </summary>
        private async UniTask SetupData(BookSettings bookSettings)
        {
            // Setup Data
            var bookDataAsset = await Addressables.LoadAssetAsync<TextAsset>(bookSettings.BookDataAddressableKey);
            _bookData = JsonConvert.DeserializeObject<BookData>(bookDataAsset.text);    
        }

        /// <summary>
        /// Creates a basic Page object and initializes it with variables and references.
        /// </summary>
        /// <param name="pageData">Data of the Pages, in page order</param>
        /// <returns>A list of Pages</returns>
        private List<Card> CreatePages(List<PageData> pageData)
        {
            var pages = new List<Card>();

            // Passing the index and the count sets the first and last flags. For example, with 3
            // entries, index 0 gets IsFirstPage, index 2 gets IsLastPage and index 1 gets neither.
            for (int i = 0; i < pageData.Count; i++)
            {
                var data = pageData[i];
                data.Initialize(i, pageData.Count);
                
                // These pages are built but not loaded here; the carousel receives them in
                // SetupWidgets. CreateNewPage lets a page request another page by id, and
                // FinishBook lets a page end the book.
                var newPage = new Page(data,
                    _toggleBackButton,
                    ToggleBookNavigation,
                    ToggleNextButton,
                    ToggleProgressBar,
                    CreateNewPage,
                    FinishBook,
                    _readIterationCount,
                    Page.PageType.Normal);   

                newPage.SetBookAnalyticService(_bookAnalyticsService);

                pages.Add(newPage);
            }

            return pages;
        }

        /// <summary>
        /// Does a linear search of the same PageData objects used by CreatePages, so flags set on
        /// an entry carry over to any page rebuilt from it. The first entry with a matching Id
        /// wins. The page is loaded under parent before it is returned, and an unknown id logs an
        /// error and returns null.
        /// </summary>
        private async UniTask<Page> CreateNewPage(int pageId, Transform parent, Page.PageType pageType)
        {
            foreach (var pageData in _bookData.PagesData)
            {
                if (pageData.Id == pageId)
                {
                    Page page = new(pageData,
                        _toggleBackButton,
                        ToggleBookNavigation,
                        ToggleNextButton,
                        ToggleProgressBar,
                        CreateNewPage,
                        FinishBook,
                        _readIterationCount,
                        pageType);
                    page.SetBookAnalyticService(_bookAnalyticsService);
                    await page.Load(_diContainer, parent);
                    return page;
                }
            }

            Debug.LogError($"No page data found with ID: {pageId}");
            return null;
        }

        /// <summary>
        /// The three widgets must exist before SetMaxSteps and the carousel's Initialize use them.
        /// </summary>
        private async UniTask SetupWidgets(List<Card> pages)
        {
            await SetupNavigationController();
            await SetupUIController();
            await SetupProgressMeter();

            // Update the progress meter to reflect the max steps
            _progressMeter.SetMaxSteps(pages.Count - 1);

            // Fill the navigation controller with page references.
            await _navController.Initialize(pages, false);
        }

        /// <summary>
        /// The handlers are subscribed before Init(false) runs. The OnComplete lambda starts
        /// EndActivity without awaiting it.
        /// </summary>
        private async UniTask SetupNavigationController()
        {
            _navController = await LoadAndInitializePrefabByAddressableKey<CarouselNavigationController>("CarouselNavigationPrefab");
            AnchorObject(_navController, _screenSpaceCanvasContainer);
            _navController.OnSwipeNavigationAttempted += OnPageSwipeAttempted;
            _navController.OnStartTurnCard += OnStartTurnPage;
            _navController.OnEndTurnCard += OnEndTurnPage;
            _navController.OnCompleteCard += OnCompletePage;
            _navController.OnComplete += () => EndActivity();
            _navController.Init(false);
        }

        /// <summary>
        /// Both nav buttons go through OnPageTurnAttempted. The canvas is switched to
        /// ScreenSpaceCamera and rendered by Camera.main.
        /// </summary>
        private async UniTask SetupUIController()
        {
            _uiController = await LoadAndInitializePrefabByAddressableKey<BookUIController>("BookUIPrefab");
            AnchorObject(_uiController, _overlayCanvasContainer);
            _uiController.OnPreviousButtonPressed += () => OnPageTurnAttempted(false);
            _uiController.OnNextButtonPressed += () => OnPageTurnAttempted(true);

            var canvas = _uiController.GetComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.worldCamera = Camera.main;
            _uiController.Init();
        }

        private async UniTask SetupProgressMeter()
        {
            _progressMeter = await LoadAndInitializePrefabByAddressableKey<ProgressMeterController>("ProgressMeterPrefab");
            AnchorObject(_progressMeter, _overlayCanvasContainer);
            _progressMeter.Init();
        }

        /// <summary>
        /// Sets up the VideoPlayer. Will dispose of an existing one if it exists.
        /// </summary>
        /// <param name="isIntro"> Whether this video is for the intro or outro. </param>
        private async UniTask SetupVideoPlayer(bool isIntro)
        {
            // If a video player already exists, go ahead and dispose of it.
            _videoPlayer?.Dispose();
            // Cleared so the field never points at a disposed player while the new one is being
            // created.
            _videoPlayer = null;

            // PlayOnVideoSet is why PlayVideo only sets the URL. With no skip button, skipping
            // comes from SkipVideo.
            var videoSettings = new VideoPlayerSettings()
            {
                CanPauseByTapping = true,
                HasSkipButton = false,
                PlayOnVideoSet = true,
                ShouldAnimateOnToggle = true,
                FullScreenOnCreation = true,
            };
            
            var videoPlayer = await _videoPlayerFactory.CreateFullScreenVideoPlayer(videoSettings, _quizComprehensionVideo.transform.parent);
            _videoPlayer = videoPlayer;
            
            // The completion callback clears _isPlayingVideo, which ends PlayVideo's wait loop.
            _videoPlayer.AddOnCompletedCallback(OnCompletedVideo);

            // Intro/Outro have different callbacks on playback being skipped.
            if (isIntro)
            {
                // An intro skip also leaves fullscreen and stops the player, while an outro skip
                // only pauses it.
                _videoPlayer.AddOnSkippedCallback(OnSkipIntroVideo);
            }
            else
            {
                _videoPlayer.AddOnSkippedCallback(OnSkipOutroVideo);
            }
        }

        /// <summary>
        /// Pausing always pauses the player and the current Page. Resuming restarts the video only
        /// while _isPlayingVideo is still true, so a completed or skipped video does not replay.
        /// Cards that are not a Page are ignored.
        /// </summary>
        private void HandlePause(bool pause)
        {
            // Pause the video player and the current page
            if (pause)
            {
                _videoPlayer?.Pause();
                if (_navController.CurrentCard is Page page)
                {
                    page.Pause();
                }
            }
            else
            {
                if (_isPlayingVideo)
                {
                    _videoPlayer?.Play();
                }
                
                if (_navController.CurrentCard is Page page)
                {
                    page.Resume();
                }
            }
        }

        /// <summary>
        /// The flag is cleared only after the fullscreen exit has been awaited, so PlayIntroVideo
        /// continues only once the player has left fullscreen.
        /// </summary>
        private async void OnSkipIntroVideo(IVideoPlayer videoPlayer)
        {
            _bookAnalyticsService.VideoCancel();
            
            videoPlayer.Interactable = false;

            videoPlayer.Pause();
            await videoPlayer.FullScreenToggle(false);
            videoPlayer.Stop();
            _isPlayingVideo = false;
        }

        /// <summary>
        /// Fullscreen is left on here; EndActivity turns it off after the whole outro sequence.
        /// </summary>
        private void OnSkipOutroVideo(IVideoPlayer videoPlayer)
        {
            _bookAnalyticsService.VideoCancel();
            
            videoPlayer.Interactable = false;

            videoPlayer.Pause();
            _isPlayingVideo = false;
        }

        private void OnCompletedVideo(IVideoPlayer videoPlayer)
        {
            _bookAnalyticsService.VideoComplete();
            _isPlayingVideo = false;   
        }

        /// <summary>
        /// Relies on PlayOnVideoSet to start playback. It polls once per frame and returns only
        /// after a completion or skip callback clears the flag, and it turns interaction back off
        /// afterwards.
        /// </summary>
        private async UniTask PlayVideo(string url)
        {
            _videoPlayer.SetVideoUrl(url);
            _videoPlayer.Interactable = true;
            _isPlayingVideo = true;
            while (_isPlayingVideo)
            {
                await UniTask.WaitForEndOfFrame();
            }
            _videoPlayer.Interactable = false;
        }

        /// <summary>
        /// Instantiating through the container gives the prefab's components their injections.
        /// GetComponent reads only the root object of the instance.
        /// </summary>
        private async UniTask<TComponentType> LoadAndInitializePrefabByAddressableKey<TComponentType>(string addressableKey) where TComponentType : MonoBehaviour
        {
            var gameObject = await _addressableLoader.LoadAssetAsync<GameObject>(addressableKey);
            return _diContainer.InstantiatePrefab(gameObject).GetComponent<TComponentType>();
        }

        private void ToggleNextButton(bool enabled)
        {
            _uiController.ToggleNextButton(enabled);
        }

        /// <summary>
        /// A backward swipe on the first page is ignored; otherwise the current page is asked to
        /// check the attempt.
        /// </summary>
        private async void OnPageSwipeAttempted(bool isScrollingForward)
        {
            var currentPage = _navController.CurrentCard as Page;
            if (!isScrollingForward && currentPage.Data.IsFirstPage)
            {
                return;
            }

            await currentPage.IsNavigationAttemptValid(isScrollingForward);
        }
        
        /// <summary>
        /// The same first-page guard applies. The carousel moves only when the page accepts the
        /// attempt.
        /// </summary>
        private async void OnPageTurnAttempted(bool isMovingForward)
        {
            var currentPage = _navController.CurrentCard as Page;
            var isFirstPage = currentPage.Data.IsFirstPage;

            if (!isMovingForward && isFirstPage)
            {
                return;
            }

            if(await currentPage.IsNavigationAttemptValid(isMovingForward))
            {
                if (isMovingForward)
                {
                    _navController.GoToNextScreen();
                }
                else
                {
                    _navController.GoToPreviousScreen();
                }
            }
        }

        /// <summary>
        /// Stretches the object to fill its parent: full anchors, zero offsets and unit scale,
        /// which undo what SetParent keeps from the world transform.
        /// </summary>
        private void AnchorObject(MonoBehaviour gameObject, Transform parent)
        {
            gameObject.transform.SetParent(parent);
            var rectTransform = gameObject.GetComponent<RectTransform>();
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.one;
            rectTransform.offsetMin = new Vector2(0, 0);
            rectTransform.offsetMax = new Vector2(0, 0);
            rectTransform.localScale = Vector3.one;
        }

        private async void FinishBook()
        {
            await EndActivity();
        }

        /// <summary>
        /// The order matters: the first page starts only after the intro finishes, and the music
        /// starts only after that.
        /// </summary>
        private async void StartActivity()
        {
            await PlayIntroVideo();
            _navController.StartCurrentCard();
            await PlayBackgroundMusic();
        }

        /// <summary>
        /// Plays the introductory video at the beginning of the book activity.
        /// </summary>
        private async UniTask PlayIntroVideo()
        {
            // Extracted separately for playing the intro video at the start of an activity

            if (!string.IsNullOrEmpty(_bookData.IntroVideoKey))
            {
                // Any failure in the URL lookup, the setup or the playback is logged, and the
                // activity carries on to the first page without the intro.
                try
                {
                    string url = _bookSettingsContainer.BookSettings.GetVideoURL(_bookData.IntroVideoKey);
                    _bookAnalyticsService.VideoStart( _bookData.IntroVideoKey, _bookData.IntroVideoKey, url);
                    await SetupVideoPlayer(true);
                    await PlayVideo(url);
                }
                catch (System.Exception e)
                {
                    Debug.LogError($"Failed to load Intro Video: {e}", this);
                }

                // If we still have a video object, make sure we're back in normal mode, i.e. not fullscreen.
                // Should not be null unless something interrupts the flow
                if (_videoPlayer != null && !_videoPlayer.Disposed)
                {
                    // Returns the player from fullscreen after a normal completion; an intro skip
                    // has already done this.
                    await _videoPlayer.FullScreenToggle(false);
                }
            }
        }
        
        private async UniTask PlayBackgroundMusic()
        {
            // Start background music, if needed
            if (!string.IsNullOrEmpty(_bookData.BackgroundMusicKey))
            {
                try
                {
                    // The music plays on the SoundFX group, so EndActivity's MutedSFX snapshot
                    // fades it and Deinit's channel stop ends it. Errors are logged and rethrown
                    // to StartActivity.
                    await _templatesAudioService.PlayAudio(_bookData.BackgroundMusicKey, group: MixerGroupNames.SoundFX, multiPlayHandlingType: MultiPlayHandlingType.DisableNewSound, loopType: LoopType.InfiniteLoop);
                }
                catch (System.Exception e)
                {
                    Debug.LogError(e);
                    throw;
                }
            }
            else
            {
                Debug.Log("BackgroundAudioKey has not been set");
            }
        }

        /// <summary>
        /// Handles the start transition between pages by updating the UI.
        /// </summary>
        private void OnStartTurnPage(Card fromCard, Card toCard, bool scrollForward)
        {
            _uiController.UpdateUIOnPageTransitionBegin(toCard);
        }

        /// <summary>
        /// Handles the page's end-transition.
        /// </summary>
        private void OnEndTurnPage(Card fromCard, Card toCard, bool scrollForward)
        {
            _uiController.UpdateUIOnPageTransitionEnd(toCard);
            
            // Only update progress if this page hasn't already been included in progress yet
            if (scrollForward)
            {
                // Progress is counted for the page being left, and only once. For example, going
                // 1→2 counts page 1, 2→1 counts nothing, and 1→2 again counts nothing because page
                // 1 is already flagged.
                var page = fromCard.Data as PageData;
                if (!page.HasCollectedProgress)
                {
                    page.HasCollectedProgress = true;
                    _progressMeter.UpdateProgress();
                }
            }
        }

        /// <summary>
        /// Updates the navigation arrow for the newly-completed page.
        /// </summary>
        private void OnCompletePage(Card card)
        {
            _uiController.UpdateUIOnPageCompletion(card);
        }

        /// <summary>
        /// Previous shows when navigation is on and this is not the first page. Next also needs
        /// every reading iteration finished and this not to be the last page. For example, on a
        /// finished last page only Previous shows.
        /// </summary>
        private void ToggleBookNavigation(bool turnOn, PageData pageData)
        {
            var turnOnPreviousButton = turnOn && !pageData.IsFirstPage;
            var turnOnNextButton = turnOn && pageData.HasFinishedAll && !pageData.IsLastPage;

            _uiController.ToggleNavButtons(turnOnPreviousButton, turnOnNextButton);

            if (turnOn)
            {
                _navController.EnableNavigation();
            }
            else
            {
                _navController.DisableNavigation();
            }
        }

        private void ToggleProgressBar(bool turnOn)
        {
            if (turnOn)
            {
                _progressMeter.Enable();
            }
            else
            {
                _progressMeter.Disable();
                _progressMeter.Hide(0, 0.5f);
            }
        }

        /// <summary>
        /// The carousel, UI and meter are disabled first so no turn can happen during the outro.
        /// Without an outro key, it goes straight to the end report and the callback.
        /// </summary>
        private async UniTask EndActivity()
        {
            _navController.DisableNavigation(false);
            _uiController.Disable();
            _progressMeter.Disable();

            // Fade out the background music before the outro audio
            _audioService.TransitionToSnapshot(Snapshots.MutedSFX, _backgroundMusicFadeTime);

            // End of Activity Code/Handoff
            if (!string.IsNullOrEmpty(_bookData.OutroVideoKey))
            {
                // Set up the video player for the outro.
                await SetupVideoPlayer(false);

                string url = _bookSettingsContainer.BookSettings.GetVideoURL(_bookData.OutroVideoKey);
                _bookAnalyticsService.VideoStart( _bookData.OutroVideoKey, _bookData.OutroVideoKey, url);
                // Errors from the outro or its follow-up are logged, and the end steps below still
                // run.
                try
                {
                    await PlayVideo(url);

                    await PlayYesNoOutroVideoIfAvailable();
                }
                catch (System.Exception e)
                {
                    Debug.LogError($"Failed to load Outro Video {e}", this);
                }

                if (_videoPlayer != null && !_videoPlayer.Disposed)
                {
                    await _videoPlayer.FullScreenToggle(false);
                }
            }

            _bookAnalyticsService.EndActivity();
            _onActivityEnd.Invoke();
        }

        /// <summary>
        /// The follow-up needs both the yes and the no keys, and it checks for null rather than
        /// empty. It reuses the outro player, which an outro skip left paused rather than stopped.
        /// </summary>
        private async UniTask PlayYesNoOutroVideoIfAvailable()
        {
            if (_bookData.OutroYesVideoKey != null && _bookData.OutroNoVideoKey != null)
            {
                var bookSettings = _bookSettingsContainer.BookSettings;

                // A true response from the quiz prefab plays the yes video; otherwise the no video
                // plays.
                if (await _quizComprehensionVideo.GetComprehensionQuestionResponse())
                {
                    string url = bookSettings.GetVideoURL(_bookData.OutroYesVideoKey);
                    _bookAnalyticsService.VideoStart( _bookData.OutroYesVideoKey, _bookData.OutroYesVideoKey, url);
                    await PlayVideo(bookSettings.GetVideoURL(_bookData.OutroYesVideoKey));
                }
                else
                {
                    string url = bookSettings.GetVideoURL(_bookData.OutroNoVideoKey);
                    _bookAnalyticsService.VideoStart( _bookData.OutroNoVideoKey, _bookData.OutroNoVideoKey, url);
                    await PlayVideo(url);
                }
            }
        }

        /// <summary>
        /// Deactivates the object, unregisters the pause handler, disposes the player and stops the
        /// SFX channel along with all other sounds.
        /// </summary>
        public void Deinit()
        {
            gameObject.SetActive(false);

            _activityEvents.PauseEvent.DeRegister(HandlePause);
            
            _videoPlayer?.Dispose();
            _videoPlayer = null;

            // Stop all sounds
            _audioService.StopMixerChannel(MixerGroupNames.SoundFX);
            _audioService.StopAllSounds();
        }

        public void SkipVideo()
        {
            // Does nothing when no player exists.
            _videoPlayer?.Skip();
        }

        public void SkipPage()
        {
            // Only acts when the current card is a Page.
            if (_navController.CurrentCard is Page page)
            {
                page.ForceFinishReading();
            }
        }
    }
}
