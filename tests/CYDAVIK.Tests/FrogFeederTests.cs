using System.Collections.Generic;
using System.Linq;
using Activities.FrogFeeder.Scripts.Core;
using Xunit;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// The Frog Feeder choice rules, run on a model built from a start payload: wrong answers give
    /// their feedback in order and the final one after the last try.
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
    }
}
