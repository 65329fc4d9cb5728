/*
 * Drives one page of a book player, from setting up its page features to running its reading
 * sequence and turning interactable features on and off as the reader taps them. Initialize
 * subscribes to every feature's start, end and cancel events and then prunes features by page type
 * and progress. Run plays the reading sequence: teaching moments, timer, auto-highlighted text
 * boxes and floating videos. It then marks the page complete or waits for an end-of-page feature
 * to end. Two cancellation sources are shared by all these paths: one stops the reading sequence
 * and one stops a pending enabling of features. SetBookAnalyticService must be called before Run
 * and Dispose, since both use the service without a null check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CYDAVIK.TemplatesBookPlayer.Analytics;
using CYDAVIK.TemplatesBookPlayer.PageFeatures;
using CYDAVIK.TemplatesCommon;
using Cysharp.Threading.Tasks;
using UnityEngine;
using AudioPlayer = CYDAVIK.TemplatesBookPlayer.PageFeatures.AudioPlayer;
using BackgroundImage = CYDAVIK.TemplatesBookPlayer.PageFeatures.BackgroundImage;
using FeatureRepeatButton = CYDAVIK.TemplatesBookPlayer.PageFeatures.FeatureRepeatButton;
using FinishBookButton = CYDAVIK.TemplatesBookPlayer.PageFeatures.FinishBookButton;
using ImageHighlight = CYDAVIK.TemplatesBookPlayer.PageFeatures.ImageHighlight;
using LabelButton = CYDAVIK.TemplatesBookPlayer.PageFeatures.LabelButton;
using PageRepeatButton = CYDAVIK.TemplatesBookPlayer.PageFeatures.PageRepeatButton;
using PageTimer = CYDAVIK.TemplatesBookPlayer.PageFeatures.PageTimer;
using PageUnlockSystem = CYDAVIK.TemplatesBookPlayer.PageFeatures.PageUnlockSystem;
using StretchWordButton = CYDAVIK.TemplatesBookPlayer.PageFeatures.StretchWordButton;
using TeachingMoment = CYDAVIK.TemplatesBookPlayer.PageFeatures.TeachingMoment;
using TextBox = CYDAVIK.TemplatesBookPlayer.PageFeatures.TextBox;
using VocabPopOverButton = CYDAVIK.TemplatesBookPlayer.PageFeatures.VocabPopOverButton;
using VocabPopOverContent = CYDAVIK.TemplatesBookPlayer.PageFeatures.VocabPopOverContent;
using Video = CYDAVIK.TemplatesBookPlayer.PageFeatures.Video;

namespace CYDAVIK.TemplatesBookPlayer
{
  /// <summary>
  /// A card whose content is a PageContent. It receives its book-level callbacks through the
  /// constructor and reports completion through the inherited OnComplete.
  /// </summary>
  public class Page : Card
  {
    /// <summary>
    /// Given to quick-nav buttons on Normal pages only, so they can build another page for an
    /// index, parent and page type.
    /// </summary>
    public delegate UniTask<Page> GetNewPageDelegate(int pageIndex, Transform parent, PageType pageType);

    /// <summary>
    /// Only Normal pages record HasSeen, HasFinishedReading and HasFinishedAll, and only they
    /// toggle book navigation. QuickNav and QuizWAF pages lose most features, and QuizWAF pages run
    /// no reading at all.
    /// </summary>
    public enum PageType
    {
      Normal,
      QuickNav,
      QuizWAF
    }

    private readonly Action<bool> _toggleBookUINextButton;
    private readonly Action<bool> _toggleBackButton;
    private readonly Action<bool, PageData> _toggleBookNavigation;
    private readonly Action<bool> _toggleProgressBar;
    private Action _finishBook;
    private readonly int _readIterationCount;
    /// <summary>
    /// Stops the reading sequence. Run and each page repeat replace it, and Cancel, Dispose,
    /// think-alouds, quizzes and forced finishing cancel it.
    /// </summary>
    private CancellationTokenSource _readingSequenceCancellationToken;
    /// <summary>
    /// Stops a pending or delayed enabling of features. It is replaced each time features are
    /// enabled and cancelled when an interactable feature starts.
    /// </summary>
    private CancellationTokenSource _setPlayerStateCancellationToken;
    private BookAnalyticsService _bookAnalyticsService;
    private GetNewPageDelegate GetNewPage;
    private PageType _pageType;
    public PageData Data => base.Data as PageData;
    public new PageContent Content => base.Content?.GetComponent<PageContent>();

    public Page(ICardData data, Action<bool> toggleBackButton, Action<bool, PageData> toggleBookNavigation,
      Action<bool> toggleBookUINextButton, Action<bool> toggleProgressBar,
      GetNewPageDelegate getNewPage, Action FinishBook, int readIterationCount, PageType pageType) : base(data)
    {
      _toggleBackButton = toggleBackButton;
      // Wraps the navigation callback so that non-Normal pages never show or hide book navigation,
      // whichever feature asks.
      _toggleBookNavigation = (turnOn, pageData) =>
      {
        if (pageType == PageType.Normal)
        {
          toggleBookNavigation(turnOn, pageData);
        }
      };
      _toggleBookUINextButton = toggleBookUINextButton;
      _toggleProgressBar = toggleProgressBar;
      _readIterationCount = readIterationCount;
      GetNewPage = getNewPage;
      _finishBook = FinishBook;
      _pageType = pageType;
    }

    internal void SetBookAnalyticService(BookAnalyticsService bookAnalyticsService)
    {
      _bookAnalyticsService = bookAnalyticsService;
    }

    protected override async UniTask Initialize()
    {
      // Handlers are attached before SetupPageType and HandleQuizPlaylists remove features, so
      // removed features are subscribed as well.
      foreach (PageFeature pageFeature in Content.GetFeatures<PageFeature>())
      {
        pageFeature.OnStarted += OnFeatureStarted;
        pageFeature.OnEnded += OnFeatureEnded;
        pageFeature.OnCanceled += OnFeatureCancelled;
      }

      // SetupPageType runs before the quiz is looked up, because finished pages drop their quizzes
      // there. HandleQuizPlaylists then leaves at most one Quiz for GetFeature to find.
      SetupPageType();
      SetupTextBoxIds();

      HandleQuizPlaylists();

      var quiz = Content.GetFeature<Quiz>();
      if (quiz)
      {
        quiz.Setup(Data.Id, Data.IsLastPage, GetQuizShiftFeatures, EnableFeaturesForQuiz,
          DisableFeaturesForQuiz);
      }

      foreach (var quickNavButton in Content.GetFeatures<QuickNavButton>())
      {
        quickNavButton.SetBackButtonCallback(_toggleBackButton);
      }

      await Content.Initialize();

      // A page finished on an earlier visit shows its end-of-page feature as already complete.
      if (Data.HasFinishedAll)
      {
        Content.GetFeature<EndOfPageFeature>()?.MarkComplete();
      }
    }

    /// <summary>
    /// Assigns ids only when every text box still has id 0, so ids already set are kept. For
    /// example, three boxes that all read 0 get ids 0, 1 and 2 in list order, but if any box reads
    /// 5 nothing is changed.
    /// </summary>
    private void SetupTextBoxIds()
    {
      var textBoxes = Content.GetFeatures<TextBox>();
      foreach (var textBox in textBoxes)
      {
        if (textBox.TextBoxId != 0)
        {
          return;
        }
      }

      for (var i = 0; i < textBoxes.Count; i++)
      {
        textBoxes[i].SetId(i);
      }
    }

    /// <summary>
    /// Walks backward from the last quiz down to index 1, so only quizzes[0] remains. With three
    /// quizzes, index 2 is removed first and then index 1.
    /// </summary>
    private void HandleQuizPlaylists()
    {
      var quizzes = Content.GetFeatures<Quiz>();
      for (var i = quizzes.Count - 1; i >= 1; i--)
      {
        Content.RemoveFeature(quizzes[i]);
      }
    }

    private void SetupPageType()
    {
      if (Data.HasFinishedAll)
        Content.RemoveFeatures<Quiz>();

      // Only Normal pages keep quick-nav buttons and hand them the page factory. QuickNav and
      // QuizWAF pages strip navigation, timing, vocabulary and finish features, and QuizWAF pages
      // also lose every repeat button.
      if (_pageType == PageType.Normal)
      {
        foreach (var quickNavButton in Content.GetFeatures<QuickNavButton>())
        {
          quickNavButton.GetNewPage = GetNewPage;
        }
      }
      else
      {
        Content.RemoveFeatures<QuickNavButton>();
        Content.RemoveFeatures<EndOfPageFeature>();
        Content.RemoveFeatures<PageTimer>();
        Content.RemoveFeatures<TeachingMoment>();
        Content.RemoveFeatures<MiracleListeningIcon>();
        Content.RemoveFeatures<VocabPopOverButton>();
        Content.RemoveFeatures<VocabPopOverContent>();
        Content.RemoveFeatures<FinishBookButton>();

        if (_pageType == PageType.QuizWAF)
        {
          Content.RemoveFeatures<StretchWordButton>();
          Content.RemoveFeatures<PageFeatures.RepeatButton>();
          Content.RemoveFeatures<FeatureRepeatButton>();
        }
      }

      // Every remaining interactable feature starts cancelled and non-interactive but not hidden,
      // and quiz voice-over is interrupted.
      DisableInteractableFeatures(null, false);
    }

    public override async UniTask Run()
    {
      // The page-turn start is logged for every page type, QuizWAF included, before any early
      // return.
      _bookAnalyticsService.PageTurnStart(Data.Id);

      if (_pageType == PageType.QuizWAF)
      {
        return;
      }

      // A fresh source is created for each run, so an earlier Cancel does not stop this reading.
      _readingSequenceCancellationToken = new CancellationTokenSource();

      try
      {
        if (_pageType == PageType.Normal)
        {
          Data.HasSeen = true;
        }

        // A page with an EndOfPageFeature is completed later, when that feature ends through
        // OnEndEndOfPageFeature. A page without one completes as soon as reading ends.
        if (!Data.HasFinishedReading)
        {
          await RunReadingSequence(_readingSequenceCancellationToken);
          // RunReadingSequence returns quietly when cancelled, so this check raises the
          // cancellation here. The catch then ends Run before any features are enabled.
          _readingSequenceCancellationToken.Token.ThrowIfCancellationRequested();

          if (Content.GetFeature<EndOfPageFeature>() == null)
          {
            await MarkPageCompleteIfNotYetComplete();
            _readingSequenceCancellationToken.Token.ThrowIfCancellationRequested();
          }
        }

        foreach (var pageFeature in Content.GetFeatures<FloatingVideo>())
        {
          pageFeature.StartTask();
        }

        await EnableInteractableFeatures();
      }
      catch (Exception e)
      {
        if (e is OperationCanceledException)
        {
          return;
        }
      }
    }

    public override void Pause()
    {
      Content.Pause();
    }

    public override void Resume()
    {
      Content.Resume();
    }

    /// <summary>
    /// Clears OnComplete so that a completion still in flight cannot notify the book after the page
    /// is cancelled.
    /// </summary>
    public override void Cancel()
    {
      _readingSequenceCancellationToken?.Cancel();
      _setPlayerStateCancellationToken?.Cancel();
      DisableInteractableFeatures(null, false);
      Content.Cancel();
      OnComplete = null;
    }

    /// <summary>
    /// Runs once per page data and only for Normal pages. HasFinishedAll is set before the awaits,
    /// so a second call made meanwhile does nothing. OnComplete fires only after any unlock
    /// animation has finished.
    /// </summary>
    private async UniTask MarkPageCompleteIfNotYetComplete()
    {
      if (!Data.HasFinishedAll && _pageType == PageType.Normal)
      {
        Data.HasFinishedAll = true;
        Content.GetFeature<FinishBookButton>()?.Show();
        Content.GetFeature<FinishBookButton>()?.ToggleInteractivity(true);

        var pageUnlockSystem = Content.GetFeature<TemplatesBookPlayer.PageFeatures.PageUnlockSystem>();
        if (pageUnlockSystem != null)
        {
          await pageUnlockSystem.StartTask();
        }

        OnComplete?.Invoke(this);
      }
    }

    /// <summary>
    /// Cancels both sources and nulls them, then disposes the content. The analytics call needs the
    /// service to have been set.
    /// </summary>
    protected override void Dispose()
    {
      _bookAnalyticsService.PageTurnEnd(Data.Id);

      _readingSequenceCancellationToken?.Cancel();
      _readingSequenceCancellationToken = null;
      _setPlayerStateCancellationToken?.Cancel();
      _setPlayerStateCancellationToken = null;
      Content.Dispose();
    }

    /// <summary>
    /// This handler is async void, so its awaits are not observed by the raiser. When an
    /// interactable feature starts, any pending enabling is cancelled and every other feature is
    /// disabled. End-of-page features are kept, and others are hidden only if the tapped feature
    /// asks for it.
    /// </summary>
    private async void OnFeatureStarted(PageFeature feature)
    {
      if (feature is InteractablePageFeature interactablePageFeature)
      {
        _setPlayerStateCancellationToken?.Cancel();
        DisableInteractableFeatures(interactablePageFeature,
          interactablePageFeature.ShouldHideOtherFeaturesWhenTapped, true);
      }

      switch (feature)
      {
        case PageRepeatButton pageRepeatButton:
          // Replays the reading with isRepeating set, which skips teaching moments, and hides quiz
          // answers meanwhile. The button's task is ended only if the replay was not cancelled.
          _readingSequenceCancellationToken = new CancellationTokenSource();
          Content.GetFeature<Quiz>()?.ToggleAnswerOptions(false);
          await RunReadingSequence(_readingSequenceCancellationToken, true);
          if (_readingSequenceCancellationToken.IsCancellationRequested)
            return;
          pageRepeatButton.EndTask();

          break;
        case FeatureRepeatButton featureRepeatButton:
          Content.GetFeature<Quiz>()?.ToggleAnswerOptions(false);
          break;
        case VocabPopOverContent vocabPopOverContent:
          _toggleBookNavigation(false, Data);
          break;
        case AudioThinkAloud:
        case VideoThinkAloud:
        {
          // Think-alouds and quizzes cut short any reading still running and hide book navigation
          // while they play.
          _readingSequenceCancellationToken?.Cancel();
          _toggleBookNavigation(false, Data);
        }
          break;
        case Quiz quiz:
        {
          _readingSequenceCancellationToken?.Cancel();
          _toggleBookNavigation(false, Data);
          _toggleProgressBar(false);
        }
          break;
        case PageTimer pageTimer:
        {
          _toggleBookUINextButton(true);
        }
          break;

        case QuickNavButton quickNavButton:
        {
          // Buttons owned by a quiz leave navigation and timer alone. Other quick-nav buttons
          // pause a running timer, which is resumed when they end.
          if (quickNavButton.IsOwnedByQuiz)
          {
            break;
          }

          _toggleBookNavigation(false, Data);

          var timer = Content.GetFeature<PageTimer>();
          if (timer && timer.IsRunning)
          {
            timer.Pause();
          }
        }
          break;
        case FinishBookButton:
        {
          _finishBook.Invoke();
        }
          break;
      }
    }

    /// <summary>
    /// Mirrors OnFeatureStarted. End-of-page features mark themselves and the page complete, and
    /// after any interactable feature ends, features are enabled again.
    /// </summary>
    private async void OnFeatureEnded(PageFeature feature)
    {
      switch (feature)
      {
        case PageRepeatButton:
          Quiz quiz = Content.GetFeature<Quiz>();
          if (quiz == null)
          {
            break;
          }

          quiz.ToggleAnswerOptions();
          break;

        case FeatureRepeatButton:
          Content.GetFeature<Quiz>()?.ToggleAnswerOptions();
          break;

        case VocabPopOverContent vocabPopOverContent:
          _toggleBookNavigation(true, Data);
          break;

        case AudioThinkAloud audioThinkAloud:
          await OnEndEndOfPageFeature(audioThinkAloud);
          break;

        case VideoThinkAloud videoThinkAloud:
          await OnEndEndOfPageFeature(videoThinkAloud);
          break;

        case Quiz quizFeature:
          _toggleProgressBar(true);
          await OnEndEndOfPageFeature(quizFeature);
          break;

        case PageTimer:
        {
          _toggleBookUINextButton(true);
          break;
        }

        case QuickNavButton quickNavButton:
        {
          if (quickNavButton.IsOwnedByQuiz)
            break;

          _toggleBookNavigation(true, Data);

          var pageTimer = Content.GetFeature<PageTimer>();
          if (pageTimer && pageTimer.IsRunning)
          {
            pageTimer.Resume();
          }
          break;
        }
      }

      if (feature is InteractablePageFeature)
      {
        await EnableInteractableFeatures();
      }
    }

    /// <summary>
    /// Cancelling a page repeat also cancels every text box it was reading and restores quiz
    /// answers.
    /// </summary>
    private void OnFeatureCancelled(PageFeature feature)
    {
      switch (feature)
      {
        case PageRepeatButton pageRepeatButton:
          Content.GetFeatures<TextBox>().ForEach((textBox) => textBox.Cancel());
          Content.GetFeature<Quiz>()?.ToggleAnswerOptions();
          break;

        case FeatureRepeatButton featureRepeatButton:
          Content.GetFeature<Quiz>()?.ToggleAnswerOptions();
          break;
      }
    }

    /// <summary>
    /// Backward navigation is always allowed. Going forward while the timer runs is refused:
    /// features other than end-of-page ones are disabled without hiding, the next button is turned
    /// off, and the timer is reset. Features except the end-of-page one are then enabled again.
    /// Otherwise forward is allowed only on a finished page that is not the last.
    /// </summary>
    public async UniTask<bool> IsNavigationAttemptValid(bool isForward)
    {
      var timer = Content.GetFeature<TemplatesBookPlayer.PageFeatures.PageTimer>();

      if (!isForward)
        return true;

      if (timer && timer.IsRunning)
      {
        DisableInteractableFeatures(null, true, false);
        _toggleBookUINextButton?.Invoke(false);

        await timer.ResetTimer();

        var end = Content.GetFeature<EndOfPageFeature>();
        await EnableInteractableFeatures(end);

        return false;
      }

      return Data.HasFinishedAll && !Data.IsLastPage;
    }

    /// <summary>
    /// While a quiz is in progress only the quiz set is enabled. Otherwise a completed quiz is left
    /// out, and an unfinished quiz keeps the finish-book button out.
    /// </summary>
    private async UniTask EnableInteractableFeatures(PageFeature exemption = null,
      float delayTime = 0)
    {
      try
      {
        var quiz = Content?.GetFeature<Quiz>();
        if (quiz != null && quiz.IsTakingQuiz)
        {
          EnableFeaturesForQuiz(quiz.CurrentQuestionPresentationType);
          return;
        }

        _setPlayerStateCancellationToken = new CancellationTokenSource();

        IEnumerable<InteractablePageFeature> interactableFeatures =
          Content?.GetFeatures<InteractablePageFeature>() ?? new List<InteractablePageFeature>();
        if (quiz != null)
        {
          if (quiz.IsCompleted)
          {
            interactableFeatures = interactableFeatures.Where(x => x.GetType() != typeof(Quiz));
          }
          else
          {
            interactableFeatures = interactableFeatures.Where(x =>
              x.GetType() != typeof(FinishBookButton));
          }
        }


        // Features that hide others when tapped are shown first. The rest follow after delayTime
        // seconds, so 0.5 gives a 500 ms wait. The exemption is never enabled.
        foreach (InteractablePageFeature interactablePageFeature in interactableFeatures)
        {
          if (interactablePageFeature.ShouldHideOtherFeaturesWhenTapped &&
              interactablePageFeature != exemption)
          {
            interactablePageFeature.Show();
            interactablePageFeature.ToggleInteractivity(true);
          }
        }

        // Some interactable features may have a slight delay before being shown.
        if (delayTime > 0)
        {
          await UniTask.Delay((int)(1000 * delayTime),
            cancellationToken: _setPlayerStateCancellationToken.Token);
          _setPlayerStateCancellationToken.Token.ThrowIfCancellationRequested();
        }

        foreach (InteractablePageFeature interactablePageFeature in interactableFeatures)
        {
          if (!interactablePageFeature.ShouldHideOtherFeaturesWhenTapped &&
              interactablePageFeature != exemption)
          {
            interactablePageFeature?.Show();
            interactablePageFeature?.ToggleInteractivity(true);
          }
        }
      }
      catch (Exception e)
      {
        // Cancellation of the delay is silent, while other errors are logged and not rethrown.
        if (e is not OperationCanceledException)
        {
          Debug.LogError(e);
        }
      }
    }

    /// <summary>
    /// Cancels, locks and optionally hides every interactable feature except the exemption.
    /// End-of-page features are skipped when asked, and quiz voice-over is always interrupted.
    /// </summary>
    private void DisableInteractableFeatures(PageFeature exemption = null,
      bool shouldHideFeatures = true, bool shouldExemptEndOfPageFeatures = false)
    {
      Content.GetFeatures<InteractablePageFeature>().ForEach((interactableFeature) =>
      {
        if (interactableFeature != exemption)
        {
          if (shouldExemptEndOfPageFeatures && interactableFeature is EndOfPageFeature)
            return;

          interactableFeature.Cancel();
          interactableFeature.ToggleInteractivity(false);

          if (shouldHideFeatures)
            interactableFeature.Hide();
        }
      });
      
      Content.GetFeature<Quiz>()?.InterruptVO();
    }

    /// <summary>
    /// Embedded questions enable both kinds of repeat button, and Modal questions also enable label
    /// buttons. Any other presentation type enables nothing.
    /// </summary>
    private void EnableFeaturesForQuiz(QuizQuestion.QuizPresentationType presentationType)
    {
      try
      {
        _setPlayerStateCancellationToken = new CancellationTokenSource();

        var interactableFeatures = new List<InteractablePageFeature>();

        if (presentationType == QuizQuestion.QuizPresentationType.Embedded)
        {
          interactableFeatures.AddRange(Content.GetFeatures<PageRepeatButton>());
          interactableFeatures.AddRange(Content.GetFeatures<FeatureRepeatButton>());
        }
        else if (presentationType == QuizQuestion.QuizPresentationType.Modal)
        {
          interactableFeatures.AddRange(Content.GetFeatures<LabelButton>());
          interactableFeatures.AddRange(Content.GetFeatures<PageRepeatButton>());
          interactableFeatures.AddRange(Content.GetFeatures<FeatureRepeatButton>());
        }

        foreach (var interactableFeature in interactableFeatures)
        {
          interactableFeature.Show();
          interactableFeature.ToggleInteractivity(true);
        }
      }
      catch (Exception e)
      {
        if (e is not OperationCanceledException)
        {
          Debug.LogError(e);
        }
      }
    }

    /// <summary>
    /// Stops the reading and disables every interactable feature except the quiz itself.
    /// </summary>
    private void DisableFeaturesForQuiz(bool shouldHideFeatures)
    {
      _readingSequenceCancellationToken?.Cancel();
      Content.GetFeatures<InteractablePageFeature>().ForEach((interactableFeature) =>
      {
        if (interactableFeature is not Quiz)
        {
          interactableFeature.Cancel();
          interactableFeature.ToggleInteractivity(false);

          if (shouldHideFeatures)
            interactableFeature.Hide();
        }
      });
    }

    /// <summary>
    /// Every feature except these types is what the quiz receives as its shift features.
    /// </summary>
    private List<PageFeature> GetQuizShiftFeatures()
    {
      return Content.GetAllFeaturesExcept(new Type[]
      {
        typeof(Quiz), typeof(PageRepeatButton), typeof(BackgroundImage), typeof(FeatureRepeatButton),
        typeof(PageUnlockSystem), typeof(LabelButton), typeof(CursorHoverZone)
      });
    }

    /// <summary>
    /// Marks the feature complete and restores navigation before completing the page, which raises
    /// OnComplete once.
    /// </summary>
    private async UniTask OnEndEndOfPageFeature(EndOfPageFeature feature)
    {
      feature.MarkComplete();
      _toggleBookNavigation(true, Data);
      await MarkPageCompleteIfNotYetComplete();
    }

    /// <summary>
    /// The timer starts first and runs alongside reading. Auto-highlight boxes play one after
    /// another with 1000 ms between them but not after the last. After 450 ms all boxes are ended
    /// together. Three boxes give box 0, 1 s, box 1, 1 s, box 2, 0.45 s, then all three end.
    /// </summary>
    private async UniTask RunReadingSequence(
      CancellationTokenSource readingSequenceCancellationToken,
      bool isRepeating = false)
    {
      try
      {
        if (!isRepeating)
        {
          await TryToPlayTeachingMoment(true);
        }

        // A default UniTask is already complete, though it is awaited only when a timer exists.
        UniTask timerTask = default;

        var timer = Content.GetFeature<PageTimer>();
        if (timer)
        {
          timerTask = timer.StartTask();
        }

        var autoHighlightTextBoxes = Content.GetFeatures<AutoHighlightTextBox>();
        if (autoHighlightTextBoxes.Count > 0)
        {
          for (var i = 0; i < autoHighlightTextBoxes.Count; i++)
          {
            readingSequenceCancellationToken.Token.ThrowIfCancellationRequested();
            if (autoHighlightTextBoxes[i] != null)
            {
              await autoHighlightTextBoxes[i].StartTask();
            }

            if (i < autoHighlightTextBoxes.Count - 1)
            {
              await UniTask.Delay(1000, cancellationToken: readingSequenceCancellationToken.Token);
            }
          }

          await UniTask.Delay(450,
            cancellationToken: readingSequenceCancellationToken.Token);

          List<UniTask> tasks = new List<UniTask>();
          for (int i = 0; i < autoHighlightTextBoxes.Count; i++)
          {
            if (autoHighlightTextBoxes[i] != null)
            {
              tasks.Add(autoHighlightTextBoxes[i].EndTask());
            }
          }

          await UniTask.WhenAll(tasks);
        }

        readingSequenceCancellationToken.Token.ThrowIfCancellationRequested();
        Content.GetFeatures<FloatingVideo>().ForEach((x) =>
        {
          x.StartTask();
        });

        // While the timer runs, features other than the end-of-page one are enabled without
        // awaiting, so the reader can act before time is up.
        if (timer)
        {
          EnableInteractableFeatures(Content.GetFeature<EndOfPageFeature>());
          await timerTask;
        }

        readingSequenceCancellationToken.Token.ThrowIfCancellationRequested();
        // Floating videos are paused around the after-reading teaching moments and resumed
        // afterwards.
        if (!isRepeating)
        {
          Content.GetFeatures<FloatingVideo>().ForEach((x) => x.Pause());
          await TryToPlayTeachingMoment(false);
          Content.GetFeatures<FloatingVideo>().ForEach((x) => x.Resume());
        }

        readingSequenceCancellationToken.Token.ThrowIfCancellationRequested();
        if (_pageType == PageType.Normal)
        {
          Data.HasFinishedReading = true;
        }
      }
      catch (Exception e)
      {
        // Cancellation ends the sequence quietly without setting HasFinishedReading. Any other
        // error is written to the console and rethrown to the caller.
        if (e is OperationCanceledException)
        {
          return;
        }

        Console.WriteLine(e);
        throw;
      }
    }

    /// <summary>
    /// Plays matching moments one at a time in feature order. With a read iteration count of 2,
    /// only moments for the given phase with ReadIterationToTrigger 2 play.
    /// </summary>
    private async UniTask TryToPlayTeachingMoment(bool isBeforeReading)
    {
      foreach (TeachingMoment teachingMoment in Content.GetFeatures<TeachingMoment>())
      {
        if (teachingMoment.PlayBeforeReading == isBeforeReading &&
            teachingMoment.ReadIterationToTrigger == _readIterationCount)
        {
          await teachingMoment.StartTask();
        }
      }
    }

    /// <summary>
    /// Applies only to unfinished Normal pages. The flag is set before the cancellations, so a
    /// second call does nothing. A page with a quiz is not completed here and waits for the quiz to
    /// end.
    /// </summary>
    public async UniTask ForceFinishReading()
    {
      if (!Data.HasFinishedReading && _pageType == PageType.Normal)
      {
        Data.HasFinishedReading = true;
        _readingSequenceCancellationToken?.Cancel();
        Content.GetFeatures<PageFeature>().ForEach(x => x.Cancel());
        if (Content.GetFeature<Quiz>() == null)
        {
          await MarkPageCompleteIfNotYetComplete();
        }
        await EnableInteractableFeatures(); // Order matters, we need to cancel the features before we can re-enable cancelled ones
      }
    }
  }
}
