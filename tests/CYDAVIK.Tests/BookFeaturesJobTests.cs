using System.Linq;
using Newtonsoft.Json.Linq;
using Server;
using Xunit;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// The book player's other question kinds and page features (057) from the app, each book from its box on the
    /// book-player@example.com hub: host/inputs/book-embedded.txt (book-010).
    /// </summary>
    [Collection("EngineLoop")]
    public class BookFeaturesJobTests : HostJobTests
    {
        private static int[] Scores(BackendServer server, string cid)
        {
            lock (server.LoggedEvents)
            {
                return server.LoggedEvents.Where(e => (string)e["type"] == "activity.scoring" && (string)e["data"]["activity_id"] == cid)
                    .Select(e => (int)e["data"]["scoring_info"]["score"]).ToArray();
            }
        }

        [Fact]
        public void AnEmbeddedQuizJudgesItsOptionsAndItsSecondWrongAnswerPointsAtTheLabelAndText()
        {
            BackendServer server = Run("book-embedded", out string log);

            // Page 0 reads itself, then its stretch word, label and vocabulary pop-over play when tapped.
            AssertInOrder(log, "[host] audio book-010_page0_read", "> tap StretchButton", "[host] audio book-010_stretch_cat",
                "> tap LabelCat", "[host] audio book-010_label_cat", "> tap VocabButton", "[host] audio book-010_vocab_mat");
            // Question 1: a wrong option and its own feedback, then the right one; question 2: two wrong options, the
            // second feedback (look back, where, context, the answer), then the end of the quiz.
            AssertInOrder(log, "> tap Q1Cat", "> tap SubmitButton", "[host] audio book-010_incorrect_sfx", "[host] audio book-010_cat_waf",
                "> tap Q1Dog", "> tap SubmitButton", "[host] audio book-010_correct_sfx", "[host] audio book-010_great_job",
                "> tap Q2Bed", "> tap SubmitButton", "[host] audio book-010_bed_waf",
                "> tap Q2Lake", "> tap SubmitButton", "[host] audio book-010_look_back", "[host] audio book-010_q2_location",
                "[host] audio book-010_q2_context", "[host] audio book-010_q2_answer", "[host] audio book-010_you_did_it",
                "> tap FinishBookButton");
            Assert.Equal(new[] { 0, 1, 0, 0 }, Scores(server, "book-010"));
            AssertWrapUpAfterTheEndThenTheHub(log);
        }
    }
}
