/*
 * A page-end quiz that runs its questions one after another, each inside an analytics round. It
 * also keeps a segmented progress bar and the shared buttons in step. Setup must be called before
 * Initialize, because Initialize passes the page id, last-page flag and page-feature delegates
 * into every question. StartTask sets _currentQuestion and _completedQuestionsCount before running
 * each question. The progress callback and the ToggleAnswerOptions and InterruptVO forwarding all
 * read these two fields.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.AudioService;
using CYDAVIK.TemplatesBookPlayer.Analytics;
using CYDAVIK.TemplatesCommon.Services;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;

namespace CYDAVIK.TemplatesBookPlayer
{
	public class Quiz : EndOfPageFeature
	{
		
		/// <summary>
		/// Callbacks supplied by the owning page through Setup and passed on to each question to
		/// shift, enable or disable page features.
		/// </summary>
		public delegate List<PageFeature> GetShiftablePageFeaturesDelegate();
		public delegate void EnablePageFeaturesDelegate(QuizQuestion.QuizPresentationType presentationType);
		public delegate void DisablePageFeaturesDelegate(bool shouldHideFeatures);
		
		[SerializeField] private List<QuizQuestion> _questions = new();
		[SerializeField] private List<Image> _progressBarSegments = new();
		[SerializeField] private Transform _questionContainer;
		[SerializeField] private QuizSharedReferences _sharedReferences;
		[SerializeField] private CanvasGroup _progressBarCanvasGroup;
		[SerializeField] private Color _progressBarCompletedColor;

		private GetShiftablePageFeaturesDelegate _getShiftablePageFeatures;
		private EnablePageFeaturesDelegate _enablePageFeatures;
		private DisablePageFeaturesDelegate _disablePageFeatures;

		[Inject] private ITemplatesAudioService _templatesAudioService;
		[Inject] private AudioService.AudioService _audioService;
		[Inject] private BookAnalyticsService _bookAnalyticsService;
		
		public bool IsTakingQuiz { get; private set; }
		public bool IsCompleted { get; private set; }

		private int _pageId;
		private bool _isLastPage;

		private int _completedQuestionsCount;

		private QuizQuestion _currentQuestion;

		/// <summary>
		/// Reports Modal when no question is running, for example before the quiz starts or after
		/// it ends.
		/// </summary>
		public QuizQuestion.QuizPresentationType CurrentQuestionPresentationType
		{
			get
			{
				if (_currentQuestion == null) return QuizQuestion.QuizPresentationType.Modal;
				return _currentQuestion.PresentationType;
			}
		}

		protected override bool CanRepeat => false;

		private const float _progressBarFadeTime = 0.5f;
		private const float _backgroundMusicFadeTime = 0.5f;

		public override async UniTask Initialize()
		{
			try
			{
				await base.Initialize();

				// Hides the top UI, progress bar and buttons instantly (fade time 0) before the
				// questions are initialized.
				_sharedReferences.TopUICanvasGroup.alpha = 0;
				_progressBarCanvasGroup.alpha = 0;
				ToggleButton(_sharedReferences.SubmitButton, false, false, 0);
				ToggleButton(_sharedReferences.ContinueButton, false, false, 0);
				ToggleButton(_sharedReferences.IDKButton, false, false, 0);
				ToggleButton(_sharedReferences.MiracleButton, false, false, 0);

				foreach (var question in _questions)
					question.Initialize(_templatesAudioService, _sharedReferences, UpdateProgressBar, _pageId,
						_isLastPage, _getShiftablePageFeatures, _enablePageFeatures, _disablePageFeatures);
				SetupProgressBar();
			}
			catch (Exception e)
			{
				Debug.LogError(e);
				throw;
			}
		}


		public override async UniTask StartTask()
		{
			IsTakingQuiz = true;
			await base.StartTask();

			_audioService.TransitionToSnapshot(Snapshots.QuizBookmarkActivity, _backgroundMusicFadeTime);
			// The Miracle button is made visible but not interactive for the length of the quiz.
			ToggleButton(_sharedReferences.MiracleButton, false, true, 0);
			_completedQuestionsCount = 0;

			if (_isLastPage)
			{
				await _templatesAudioService.PlayAudioUntilDone(_sharedReferences.NowLetsSeeWhatYouLearned);
			}

			if (_questions.Count > 1)
			{
				// Shown only for more than one question; the fade waits its own duration before
				// starting.
				_progressBarCanvasGroup.DOFade(1, _progressBarFadeTime).SetDelay(_progressBarFadeTime);
			}

			for (var i = 0; i < _questions.Count; i++)
			{
				_bookAnalyticsService.StartRound();
				// Set to the index before Run, so the progress callback colours segment i when
				// question i reports completion.
				_completedQuestionsCount = i;
				_currentQuestion = _questions[i];

				// Each question is told whether it is the only one and whether it is the last one.
				await _questions[i].Run(_questions.Count == 1, i == _questions.Count - 1);
				_bookAnalyticsService.EndRound();
			}

			_currentQuestion = null;

			_progressBarCanvasGroup.DOFade(0, _progressBarFadeTime);
			
			// Background raycasts are turned off, so touches reach the page again once the quiz
			// ends.
			_sharedReferences.BlankBackground.raycastTarget = false;
			_sharedReferences.ModalBackground.raycastTarget = false;
			ToggleButton(_sharedReferences.MiracleButton, false, false, 0.35f);
			IsTakingQuiz = false;

			IsCompleted = true;

			_audioService.TransitionToSnapshot(Snapshots.StandardBookPlayback, _backgroundMusicFadeTime);

			await EndTask();
		}

		public void Setup(int pageId, bool isLastPage, GetShiftablePageFeaturesDelegate getShiftableFeaturesDelegate,
			EnablePageFeaturesDelegate enablePageFeatures, DisablePageFeaturesDelegate disablePageFeatures)
		{
			_pageId = pageId;
			_isLastPage = isLastPage;
			_getShiftablePageFeatures = getShiftableFeaturesDelegate;
			_enablePageFeatures = enablePageFeatures;
			_disablePageFeatures = disablePageFeatures;
		}

		private void SetupProgressBar()
		{
			// Requires at least two segments, because index 1 is read even when there is one
			// question. Segment 1 is the template that gets copied.
			var firstCopy = _progressBarSegments[1];
			var lastCopy = _progressBarSegments[_progressBarSegments.Count - 1];

			if (_questions.Count == 1) //no progress bar
				_progressBarCanvasGroup.gameObject.SetActive(false);
			else if (_questions.Count == 2) //no need for second image copy
			{
				// With two questions, the template segment is removed, leaving the first and last
				// segments.
				_progressBarSegments.Remove(firstCopy);
				DestroyImmediate(firstCopy.gameObject);
			}
			else
			{
				// For example, with three serialized segments and four questions, the loop runs
				// once for i = 2 and gives four segments.
				for (var i = 2; i < _questions.Count - 1; i++)
				{
					var copy = Instantiate(firstCopy, firstCopy.transform.parent);
					_progressBarSegments.Insert(i, copy);
				}
			}

			//lastCopy should go on the end
			lastCopy.transform.SetAsLastSibling();
		}

		/// <summary>
		/// Passed to each question as a callback. It colours and pops the segment at
		/// _completedQuestionsCount and waits for the pop to finish.
		/// </summary>
		private async UniTask UpdateProgressBar()
		{
			if (_questions.Count > 0)
			{
				_progressBarSegments[_completedQuestionsCount].color = _progressBarCompletedColor;
				var lastScale = _progressBarSegments[_completedQuestionsCount].transform.localScale;
				await _progressBarSegments[_completedQuestionsCount]
				.PopOpen(lastScale, 1.2f)
				.AsyncWaitForCompletion();
			}	
		}

		/// <summary>
		/// Interactable also drives the image raycast target, so a disabled button does not block
		/// touches; visibility is a separate alpha fade.
		/// </summary>
		private void ToggleButton(Button button, bool interactable, bool visible, float fadeTime = 0.35f)
		{
			button.interactable = interactable;
			button.image.raycastTarget = interactable;
			button.image.DOFade(visible ? 1 : 0, fadeTime);
		}

		public override void ToggleInteractivity(bool isInteractive)
		{
			Button.interactable = isInteractive;
			base.ToggleInteractivity(isInteractive);
		}

		public void ToggleAnswerOptions(bool toShow = true)
		{
			_currentQuestion?.ToggleAnswerOptions(toShow);

		}

		public void InterruptVO()
		{
			_currentQuestion?.InterruptVO();
		}
		
		/// <summary>
		/// Disposes every question before the base dispose.
		/// </summary>
		public override void Dispose()
		{
			foreach (var question in _questions)
			{
				question.Dispose();
			}
			base.Dispose();
		}
	}
}
