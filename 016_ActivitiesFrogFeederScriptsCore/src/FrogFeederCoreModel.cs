/*
 * Runs a frog feeder activity round by round and question by question. The constructor
 * deserializes the JSON payload with Newtonsoft.Json into FrogFeederData and starts a fresh
 * FrogFeederState. The Current* properties read the round and question that the state's indices
 * point at. A view selects a word with ChoseAnswer, which records it and returns its audio
 * address, then calls ConfirmedChoice. That counts an attempt, raises the correct or wrong answer
 * event, and clears the choice. Navigation starts with SetUpRoundOne, then uses GoToNextQuestion
 * and GoToNextRound, which log an error and change nothing when already at the last item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Activities.FrogFeeder.Scripts.Core
{
    public class FrogFeederCoreModel
    {
        private FrogFeederApi _api;

        private readonly FrogFeederData _data;
        private readonly FrogFeederState _state;
        /// <summary>
        /// Values compared against WrongAnswerFeedback.WafType to decide which highlights a wrong
        /// answer gets.
        /// </summary>
        private const string _matchingAndDistractor = "matching_and_distractor";
        private const string _distractorOnly = "distractor_only";

        public FrogFeederData Data => _data;
        public FrogFeederState State => _state;
        public event Action<string> OnPlayerChoseCorrectAnswer;
        public event Action<List<HighlightData>> OnPlayerChoseWrongAnswer;

        /// <summary>
        /// rawPayload must be JSON shaped like FrogFeederPayload, since FrogFeederData reads its
        /// rounds right away.
        /// </summary>
        public FrogFeederCoreModel(string rawPayload)
        {
            _api = new FrogFeederApi();
            _data = new FrogFeederData(JsonConvert.DeserializeObject<FrogFeederPayload>(rawPayload));
            _state = new FrogFeederState();
        }

        public bool IsCurrentRoundVideoRound => _data.Payload.RoundDatas[_state.CurrentRoundIndex].VideoUrl != null;

        public string CurrentRoundVideoUrl => IsCurrentRoundVideoRound
            ? _data.Payload.RoundDatas[_state.CurrentRoundIndex].VideoUrl
            : null;

        public QuestionData CurrentQuestion =>
            _data.Payload.RoundDatas[_state.CurrentRoundIndex].Questions[_state.CurrentQuestionIndex];

        public WordData[] CurrentQuestionPromptWords =>
            _data.Payload.RoundDatas[_state.CurrentRoundIndex].Questions[_state.CurrentQuestionIndex].PromptWords;

        /// <summary>
        /// Only the first target word counts as correct, so extra target words in a question are
        /// never accepted as the answer.
        /// </summary>
        public WordData CurrentQuestionCorrectAnswerWord =>
            _data.Payload.RoundDatas[_state.CurrentRoundIndex].Questions[_state.CurrentQuestionIndex].TargetWords[0];

        public WordData[] CurrentQuestionDistractorWords =>
            _data.Payload.RoundDatas[_state.CurrentRoundIndex].Questions[_state.CurrentQuestionIndex].DistractorWords;

        public string CurrentQuestionInstructionVoAddress =>
            _data.Payload.RoundDatas[_state.CurrentRoundIndex].Questions[_state.CurrentQuestionIndex]
                .InstructionVoAddress;

        public string CurrentQuestionCafbAddress =>
            _data.Payload.RoundDatas[_state.CurrentRoundIndex].Questions[_state.CurrentQuestionIndex]
                .CorrectAnswerVoAddress;

        public string CurrentQuestionFinalWafbAddress =>
            _data.Payload.RoundDatas[_state.CurrentRoundIndex].Questions[_state.CurrentQuestionIndex]
                .FinalWrongAnswerVoAddress;

        /// <summary>
        /// Prompt words come from the first question only, and every question's target words are
        /// appended with no de-duplication. Example: 3 questions, 2 prompt words and 1 target each
        /// give 5 words. Distractors are not included.
        /// </summary>
        public WordData[] GetCurrentRoundLilyPadWords()
        {
            var allWords = new List<WordData>();
            var questions = _data.Payload.RoundDatas[_state.CurrentRoundIndex].Questions;
            var promptWords = questions[0].PromptWords;
            allWords.AddRange(promptWords);

            foreach (var question in questions)
            {
                allWords.AddRange(question.TargetWords);
            }

            return allWords.ToArray();
        }

        /// <summary>
        /// Returns the main audio of whatever word SetCurrentChoice recorded; an unmatched name
        /// leaves the earlier choice in place.
        /// </summary>
        public string ChoseAnswer(string choice)
        {
            SetCurrentChoice(choice);

            return _state.CurrentChoiceWord.VoAddress;
        }

        public void ConfirmedChoice()
        {
            _state.AttemptQuestion();

            // Reference comparison works because SetCurrentChoice stores the very same WordData
            // instance taken from the question.
            if (_state.CurrentChoiceWord == CurrentQuestionCorrectAnswerWord)
            {
                _api.SubmitCorrectAnswer();
                OnPlayerChoseCorrectAnswer?.Invoke(CurrentQuestionCafbAddress);
            }
            else
            {
                var toHighlight = new List<HighlightData>();
                // On the attempt equal to the distractor count plus one, the wrong-answer event
                // gets an empty list. Example: 2 distractors make the third attempt produce no
                // highlights.
                if (_state.CurrentQuestionAttempt != CurrentQuestionDistractorWords.Length + 1)
                {
                    toHighlight.Add(new HighlightData {Text = "listen", VoAddress = "frog_feeder_listen_vo"});
                    // WrongAnswerFeedbacks is indexed by attempt minus one, so the first wrong
                    // attempt reads entry 0.
                    if (CurrentQuestion.WrongAnswerFeedbacks[_state.CurrentQuestionAttempt - 1].WafType ==
                        _matchingAndDistractor)
                    {
                        // This branch needs at least two prompt words; both are highlighted with
                        // their alternate audio and flagged as prompt words.
                        var currentPromptWord1 = CurrentQuestionPromptWords[0];
                        
                        var currentPromptWord2 = CurrentQuestionPromptWords[1];
                        toHighlight.Add(new HighlightData
                        {
                            IsPromptWord = true, Text = currentPromptWord1.Word,
                            VoAddress = currentPromptWord1.AltVoAddress
                        });
                        
                        toHighlight.Add(new HighlightData
                        {
                            IsPromptWord = true, Text = currentPromptWord2.Word,
                            VoAddress = currentPromptWord2.AltVoAddress
                        });
                    }

                    // The chosen wrong word follows, then its wrong-answer audio, and list order
                    // is the order handed to the event.
                    var wrongWord = _state.CurrentChoiceWord;
                    toHighlight.Add(new HighlightData
                    {
                        IsFlyWord = true, Text = wrongWord.Word,
                        VoAddress = wrongWord.AltVoAddress
                    });
                    toHighlight.Add(new HighlightData {Text = "wafb", VoAddress = wrongWord.WafVoAddress});
                }

                OnPlayerChoseWrongAnswer?.Invoke(toHighlight);
            }

            // Cleared after both outcomes, so the next confirm needs a fresh selection.
            _state.SetChoiceWord(null);
        }
        
        public void SetUpRoundOne()
        {
            // Passing round 0's video flag lets the state count it if round 0 is a video round.
            _state.SetRound(0, _data.IsRoundVideoRound(0));
        }

        public void GoToNextRound()
        {
            // The last round index is RoundCount minus one; with 4 rounds, calling this at index 3
            // only logs.
            if (_state.CurrentRoundIndex >= _data.RoundCount - 1)
            {
                Debug.LogError($"Cannot advance beyond round {_state.CurrentRoundIndex}, it is the last one.");
                return;
            }

            // The flag passed is for the round being entered, not the one being left.
            _state.IncrementRound(_data.IsRoundVideoRound(_state.CurrentRoundIndex + 1));
        }

        public void GoToNextQuestion()
        {
            if (_state.CurrentQuestionIndex >= _data.QuestionsInRound(_state.CurrentRoundIndex) - 1)
            {
                Debug.LogError(
                    $"Cannot advance beyond question {_state.CurrentQuestionIndex}, it is the last one.");
                return;
            }

            _state.IncrementQuestion();
        }

        /// <summary>
        /// Matching is by word text: the correct word is checked first, then distractors, and the
        /// first match wins. Prompt words cannot be chosen, and a name that matches nothing only
        /// logs.
        /// </summary>
        public void SetCurrentChoice(string wordName)
        {
            if (wordName == CurrentQuestionCorrectAnswerWord.Word)
            {
                _state.SetChoiceWord(CurrentQuestionCorrectAnswerWord);
                return;
            }

            foreach (var word in CurrentQuestionDistractorWords)
            {
                if (wordName == word.Word)
                {
                    _state.SetChoiceWord(word);
                    return;
                }
            }

            Debug.LogError("Cannot set word that is not in round to current choice.");
        }

        /// <summary>
        /// Uses the same lookup order as SetCurrentChoice but returns an empty string when nothing
        /// matches.
        /// </summary>
        public string GetWordVoAddress(string wordName)
        {
            if (wordName == CurrentQuestionCorrectAnswerWord.Word)
            {
                return CurrentQuestionCorrectAnswerWord.VoAddress;
            }

            foreach (var word in CurrentQuestionDistractorWords)
            {
                if (wordName == word.Word)
                {
                    return word.VoAddress;
                }
            }

            Debug.LogError("Cannot find word VO address for " + wordName);
            return "";
        }
    }
}
