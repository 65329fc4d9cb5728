using System.Collections.Generic;
using System.Linq;
using Activities.FrogFeeder.Scripts.Core;
using Xunit;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// The Frog Feeder choice rules, run on a model built from a start payload: the right bug is
    /// TargetWords[0], wrong answers give their feedback in order and the final one after the last
    /// try, the last round ends the activity.
    /// </summary>
    public class FrogFeederTests
    {
        private static string Word(string text) =>
            $"{{\"text\":\"{text}\",\"image\":\"img_{text}\",\"audio\":\"vo_{text}\",\"alt_audio\":\"alt_{text}\",\"waf_main_audio\":\"waf_{text}\"}}";

        private static string Round(string id, string target, string d1, string d2) =>
            $@"{{""round_id"":""{id}"",""questions"":[{{""instruction_vo"":""instr_{id}"",
                ""matching_words"":[{Word("cat")},{Word("hat")}],""target_words"":[{Word(target)}],
                ""distractors"":[{Word(d1)},{Word(d2)}],""correct_answer_feedback_vo"":""cafb_{id}"",
                ""final_wrong_answer_feedback_vo"":""final_{id}"",
                ""wrong_answer_feedbacks"":[{{""waf_type"":""matching_and_distractor""}},{{""waf_type"":""distractor_only""}}]}}]}}";

        private static FrogFeederCoreModel NewModel()
        {
            var model = new FrogFeederCoreModel(
                $"{{\"activity_id\":7,\"RoundData\":{{\"Rounds\":[{{\"round_id\":\"intro\",\"video\":\"intro.mp4\"}},{Round("r1", "bat", "dog", "sun")},{Round("r2", "mat", "pig", "cup")}]}}}}");
            model.SetUpRoundOne();
            model.GoToNextRound(); // the game skips the video round before the first board
            return model;
        }

        [Fact]
        public void OnlyTheFirstTargetWordIsTheRightBug()
        {
            var model = NewModel();
            string correct = null;
            var wrongs = 0;
            model.OnPlayerChoseCorrectAnswer += vo => correct = vo;
            model.OnPlayerChoseWrongAnswer += _ => wrongs++;

            Assert.Equal("vo_dog", model.ChoseAnswer("dog"));
            model.ConfirmedChoice();
            Assert.Equal((null, 1), (correct, wrongs));

            Assert.Equal("vo_bat", model.ChoseAnswer("bat"));
            model.ConfirmedChoice();
            Assert.Equal(("cafb_r1", 1), (correct, wrongs));
        }

        [Fact]
        public void WrongAnswersGiveTheirFeedbackInOrderThenTheFinalOne()
        {
            var model = NewModel();
            var feedbacks = new List<List<HighlightData>>();
            model.OnPlayerChoseWrongAnswer += list => feedbacks.Add(list);
            foreach (var wrong in new[] { "dog", "sun", "dog" })
            {
                model.ChoseAnswer(wrong);
                model.ConfirmedChoice();
            }

            // First try (matching_and_distractor): listen, both matching words, the bug, its feedback.
            Assert.Equal(new[] { "frog_feeder_listen_vo", "alt_cat", "alt_hat", "alt_dog", "waf_dog" },
                feedbacks[0].Select(h => h.VoAddress));
            Assert.True(feedbacks[0][1].IsPromptWord && feedbacks[0][3].IsFlyWord);
            // Second try (distractor_only): listen, the bug, its feedback.
            Assert.Equal(new[] { "frog_feeder_listen_vo", "alt_sun", "waf_sun" }, feedbacks[1].Select(h => h.VoAddress));
            // Last try: nothing to highlight, the game plays the question's final feedback.
            Assert.Empty(feedbacks[2]);
            Assert.Equal("final_r1", model.CurrentQuestionFinalWafbAddress);
        }

        [Fact]
        public void TheLastRoundCompletesTheActivity()
        {
            var model = NewModel();
            var roundsPlayed = new List<string>();
            // As FrogFeederGame.OnQuestionFinished: a default round left moves on, else the activity ends.
            while (model.State.CurrentDefaultRoundIndex < model.Data.DefaultRoundCount - 1 && roundsPlayed.Count < 5)
            {
                roundsPlayed.Add(model.CurrentQuestionCafbAddress);
                model.GoToNextRound();
            }
            roundsPlayed.Add(model.CurrentQuestionCafbAddress);

            Assert.Equal(new[] { "cafb_r1", "cafb_r2" }, roundsPlayed);
            Assert.Equal(2, model.State.CurrentRoundIndex);
        }
    }
}
