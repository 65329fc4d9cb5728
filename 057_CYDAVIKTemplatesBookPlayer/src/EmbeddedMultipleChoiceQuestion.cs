/*
 * Runs an embedded multiple-choice quiz question on top of the QuizQuestion base. Setup wires
 * every answer option to one click handler and hides the top UI canvas, and StartQuestion reveals
 * the options after the base intro. A click stores the option in _currentSelection, which
 * IsCurrentAnswerCorrect reads and the wrong-answer sequences use and then clear. CorrectSequence,
 * WAF1Sequence and WAF2Sequence drive option visibility, hidden colors and audio, and WAF2Sequence
 * also points at a label and highlights a text range before revealing the correct option.
 */
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.AudioService;
using CYDAVIK.EventsFramework;
using CYDAVIK.TemplatesBookPlayer.PageFeatures;
using CYDAVIK.TemplatesCommon.API.Events;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace CYDAVIK.TemplatesBookPlayer
{
    public class EmbeddedMultipleChoiceQuestion : QuizQuestion
    {
        /// <summary>
        /// Both fields are filled at build time, and Setup iterates _answerOptions without a null
        /// check, so the list must be assigned.
        /// </summary>
        [Header("Populated at build time")]
        [SerializeField] private List<EmbeddedMultipleChoiceOption> _answerOptions;
        [SerializeField] private EmbeddedMultipleChoiceWAF2 _waf2Data;

        /// <summary>
        /// Null until an option is clicked; WAF1Sequence and WAF2Sequence set it back to null after
        /// a wrong answer.
        /// </summary>
        private EmbeddedMultipleChoiceOption _currentSelection;

        public override QuizPresentationType PresentationType => QuizPresentationType.Embedded;

        protected override void Setup()
        {
            foreach (EmbeddedMultipleChoiceOption answerOption in _answerOptions)
            {
                // Every option reports clicks to the same handler, so selection state lives here
                // and not in the options.
                answerOption.Initialize(AudioService, HandleAnswerSelectionClicked);
            }

            // The embedded presentation hides the top UI canvas group and blocks input to it.
            SharedReferences.TopUICanvasGroup.alpha = 0;
            SharedReferences.TopUICanvasGroup.interactable = false;
        }


        protected override async UniTask StartQuestion()
        {
            // Analytics starts before the base intro is awaited, and options are revealed only
            // after the intro and after page features are enabled.
            StartQuizAnalytics();

            await base.StartQuestion();

            EnablePageFeatures.Invoke(QuizPresentationType.Embedded);

            foreach (EmbeddedMultipleChoiceOption answerOption in _answerOptions)
            {
                // Each reveal is awaited in turn, so options appear one by one in list order, and
                // the start-sequence token can cancel the chain.
                await answerOption.Reveal(StartSequenceCancellationToken.Token);
            }
        }

        protected override async UniTask EndQuestion()
        {
            EndQuizAnalytics();
            await base.EndQuestion();
        }


        public override void ToggleAnswerOptions(bool toShow)
        {
            // Until the question intro has finished, the call does nothing, including the base
            // call.
            if (IsDoneIntroducingQuestion)
            {
                // Resets the chosen option's look but keeps the _currentSelection reference.
                _currentSelection?.Deselect();

                foreach (EmbeddedMultipleChoiceOption answerOption in _answerOptions)
                {
                    // toShow sets both interactivity and visibility, so hidden options are never
                    // clickable.
                    answerOption.ToggleInteractivityIfInPlay(toShow, toShow);
                }

                // The miracle button is hidden and disabled whatever toShow is.
                ToggleButton(SharedReferences.MiracleButton, false, false, 0.35f);

                base.ToggleAnswerOptions(toShow);
            }
        }

        public override void InterruptVO()
        {
            foreach (EmbeddedMultipleChoiceOption answerOption in _answerOptions)
            {
                answerOption.Interrupt();
            }

            base.InterruptVO();
        }

        private UniTask HandleAnswerSelectionClicked(EmbeddedMultipleChoiceOption answerSelection)
        {
            // Stops every option's voice-over through InterruptVO before the new choice's feedback
            // plays.
            InterruptVO();

            DisablePageFeatures.Invoke(false);

            // Multiple choice is the exception to page features being disabled in answering a question.
            EnablePageFeatures.Invoke(QuizPresentationType.Embedded);

            // Once a choice exists, the submit and IDK buttons fade in and become clickable.
            ToggleButton(SharedReferences.SubmitButton, true, true, 0.35f);
            ToggleButton(SharedReferences.IDKButton, true, true, 0.35f);
            SharedReferences.QuestionButton.interactable = true;

            _currentSelection = answerSelection;

            AudioService.PlayAudio(SharedReferences.SelectionSFX,
                MixerGroupNames.FX);

            // Make sure none of the other buttons are selected.
            foreach (EmbeddedMultipleChoiceOption option in _answerOptions)
            {
                // This is a reference comparison, so clicking the already-selected option leaves
                // it selected.
                if (option != _currentSelection)
                {
                    option.Deselect();
                }
            }

            // No awaited work happens here; a completed task satisfies the delegate's UniTask
            // return type.
            return UniTask.CompletedTask;
        }

        protected override async UniTask OnIDKClick()
        {
            foreach (EmbeddedMultipleChoiceOption answerOption in _answerOptions)
            {
                // Only the wrong options get their hidden color. Every option stays visible but
                // loses interactivity.
                if (!answerOption.IsCorrect)
                {
                    answerOption.ShowHiddenColor();
                }

                answerOption.ToggleInteractivityIfInPlay(false, true);
            }

            await base.OnIDKClick();
        }


        protected override bool IsCurrentAnswerCorrect()
        {
            // Needs a prior click; _currentSelection is null before any selection and after a
            // wrong-answer sequence.
            return _currentSelection.IsCorrect;
        }

        protected override async UniTask CorrectSequence()
        {
            foreach (var answerOption in _answerOptions)
            {
                answerOption.ToggleInteractivityIfInPlay(false, true);

                // A fade time of 0 shows every option's hidden color at once.
                answerOption.ShowHiddenColor(0);
            }

            // The two clips play back to back, and after both finish every option is hidden.
            await AudioService.PlayAudioUntilDone(SharedReferences.CorrectAnswerSFX,
                MixerGroupNames.FX);

            await AudioService.PlayAudioUntilDone(SharedReferences.GreatJobAudio,
                MixerGroupNames.FX);

            foreach (var answerOption in _answerOptions)
            {
                answerOption.ToggleInteractivityIfInPlay(false, false);
            }
        }

        protected override async UniTask WAF1Sequence()
        {
            _currentSelection.ShowHiddenColor();

            foreach (EmbeddedMultipleChoiceOption option in _answerOptions)
            {
                // Only the chosen option stays visible, and no option can be clicked while the
                // feedback plays.
                option.ToggleInteractivityIfInPlay(false, option == _currentSelection);
            }
            
            await AudioService.PlayAudioUntilDone(SharedReferences.IncorrectAnswerSFX,
                MixerGroupNames.FX);

            await _currentSelection.PlayWAF();

            // Clearing the selection lets the next attempt start fresh; all options then become
            // visible and clickable again.
            _currentSelection = null;

            foreach (EmbeddedMultipleChoiceOption option in _answerOptions)
            {
                option.ToggleInteractivityIfInPlay(true, true);
            }

            EnablePageFeatures.Invoke(QuizPresentationType.Embedded);
        }

        protected override async UniTask WAF2Sequence()
        {
            // The null-conditional lets this sequence run even with no current selection.
            _currentSelection?.ShowHiddenColor();

            foreach (EmbeddedMultipleChoiceOption answerOption in _answerOptions)
            {
                answerOption.ToggleInteractivityIfInPlay(false, false);
            }

            _currentSelection = null;
            await AudioService.PlayAudioUntilDone(SharedReferences.IncorrectAnswerSFX,
                MixerGroupNames.FX);
            
            await AudioService.PlayAudioUntilDone(SharedReferences.LetsLookBackToFindTheAnswer,
                MixerGroupNames.FX);
            
            await UniTask.Delay(DelayHalfSecond);

            foreach (EmbeddedMultipleChoiceOption answerOption in _answerOptions)
            {
                answerOption.ToggleInteractivityIfInPlay(false, false);
            }

            await UniTask.Delay(DelayHalfSecond);

            LabelButton targetLabel = null;

            // An id of -1 or less means no label. First throws when no label matches, so
            // targetLabel is non-null once assigned.
            if (_waf2Data.LabelId > -1)
            {
                targetLabel = GetComponentInParent<PageContent>().GetFeatures<LabelButton>().First(x => x.LabelId == _waf2Data.LabelId);
                targetLabel?.TogglePointer(true);
            }

            // Audio steps are skipped when the reference has no valid runtime key, for example
            // when it is unassigned.
            if (_waf2Data.AnswerLocationAudioPath.RuntimeKeyIsValid())
            {
                await AudioService.PlayAudioUntilDone(_waf2Data.AnswerLocationAudioPath, MixerGroupNames.FX);
                await UniTask.Delay(DelayHalfSecond);
            }

            // Starts empty so the fade-off loop below does nothing when no text box id is set.
            List<ReadingHighlight> highlights = new List<ReadingHighlight>();
            if (_waf2Data.TextBoxId > -1)
            {
                TextBox targetTextBox = GetComponentInParent<PageContent>().GetFeatures<TextBox>().First(x => x.TextBoxId == _waf2Data.TextBoxId);
                // Highlights the StartCharacterIndex to EndCharacterIndex range of the text box
                // whose id matches; First throws if none matches.
                highlights = targetTextBox.CreateHighlight(_waf2Data.StartCharacterIndex, _waf2Data.EndCharacterIndex);
            }

            if (_waf2Data.AnswerContextAudioPath.RuntimeKeyIsValid())
            {
                await AudioService.PlayAudioUntilDone(_waf2Data.AnswerContextAudioPath, MixerGroupNames.FX);
            }

            // The pointer and highlights are removed only after the context audio has finished.
            targetLabel?.TogglePointer(false);
            foreach (var h in highlights)
            {
                h.FadeOff();
            }
            await UniTask.Delay(DelayHalfSecond);

            foreach (EmbeddedMultipleChoiceOption option in _answerOptions)
            {
                // The break means only the first correct option in list order is revealed.
                if (option.IsCorrect)
                {
                    option.ToggleInteractivityIfInPlay(false, true);
                    option.ShowHiddenColor();
                    break;
                }
            }

            await UniTask.Delay(DelayHalfSecond);

            // Unlike the two optional clips, the answer clip is played without a validity check.
            await AudioService.PlayAudioUntilDone(_waf2Data.AnswerAudioClip, MixerGroupNames.FX);

            await UniTask.Delay(DelayHalfSecond);

            // The sequence ends with every option hidden and not interactable.
            foreach (EmbeddedMultipleChoiceOption answerOption in _answerOptions)
            {
                answerOption.ToggleInteractivityIfInPlay(false, false);
            }
        }

        public override void Dispose()
        {
            // Destroys each option's object, empties the list and then destroys this object.
            // Object.Destroy is deferred to the end of the frame, so base.Dispose still runs on a
            // live component.
            foreach(EmbeddedMultipleChoiceOption option in _answerOptions)
            {
                GameObject.Destroy(option.gameObject);
            }
            _answerOptions.Clear();

            GameObject.Destroy(gameObject);

            base.Dispose();
        }
    }
}
