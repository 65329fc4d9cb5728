using System.Linq;
using System.Reflection;
using CYDAVIK.TemplatesBookPlayer;
using CYDAVIK.TemplatesBookPlayer.PageFeatures;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Server;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// The book player's other question kinds and page features (057) from the app, each book from its box on the
    /// book-player@example.com hub: host/inputs/book-embedded.txt (book-010), book-topic-retell.txt (book-011) and
    /// book-page-features.txt (book-012).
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

        [Fact]
        public void ATopicAndRetellQuizGivesItsTwoTopicFeedbacksAndAWrongDetailOpensItsPageInTheQuickNav()
        {
            Run("book-topic-retell", out string log);

            // Page 0's think-aloud plays its two clips before Next turns the page.
            AssertInOrder(log, "> tap ThinkAloudButton", "[host] audio book-011_think_aloud_a", "[host] audio book-011_think_aloud_b",
                "> tap NextButton");
            // Topic: a wrong option and its feedback, a second one and the second feedback (the right topic placed);
            // detail: a wrong option, its feedback, the context read over page 0 opened in the quick-nav panel (its label
            // and text box found), the answer; the last detail right.
            AssertInOrder(log, "[host] audio book-011_topic_question", "[host] audio book-011_quicknav_reminder",
                "> drag TopicBus DropzonePanel", "[host] audio book-011_incorrect_sfx", "[host] audio book-011_topicbus_waf",
                "> drag TopicCake DropzonePanel", "[host] audio book-011_incorrect_sfx", "[host] audio book-011_topic_mostly_about",
                "[host] audio book-011_topic_answer", "[host] audio book-011_detail_question",
                "> drag DetailTree DropzonePanel", "[host] audio book-011_incorrect_sfx", "[host] audio book-011_detail_waf",
                "[host] audio book-011_detail_context", "[host] audio book-011_detail_answer", "[host] audio book-011_color_question",
                "> drag ColorRed DropzonePanel", "[host] audio book-011_correct_sfx", "[host] audio book-011_you_did_it",
                "[host] audio book-011_close_sfx", "> tap FinishBookButton");
            AssertWrapUpAfterTheEndThenTheHub(log);
        }

        [Fact]
        public void CancellingAnAudioThinkAloudDuringItsFirstClipEndsIt()
        {
            var container = new DiContainer();
            TemplateJobTests.TemplatesAudio(container);
            var thinkAloud = new GameObject("ThinkAloud").AddComponent<AudioThinkAloud>();
            void Set(System.Type owner, string field, object value) => owner.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(thinkAloud, value);
            Set(typeof(InteractablePageFeature), "_button", new GameObject("ThinkAloudButton").AddComponent<Image>().gameObject.AddComponent<Button>());
            Set(typeof(AudioThinkAloud), "_thinkAloud", new GameObject("Panel"));
            Set(typeof(AudioThinkAloud), "_nanoListening", new GameObject("Listening").AddComponent<Image>());
            Set(typeof(AudioThinkAloud), "_nanoSpeaking", new GameObject("Speaking").AddComponent<Image>());
            Set(typeof(AudioThinkAloud), "_bars", new RectTransform[0]);
            Set(typeof(AudioThinkAloud), "_audioClipA", new AssetReferenceT<AudioClip>("think_aloud_a"));
            Set(typeof(AudioThinkAloud), "_audioClipB", new AssetReferenceT<AudioClip>("think_aloud_b"));
            container.Inject(thinkAloud);
            thinkAloud.Initialize();

            UniTask running = thinkAloud.StartTask();
            for (int frame = 0; frame < 15; frame++)
            {
                EngineLoop.Tick();
                System.Threading.Thread.Sleep(1);
            }
            // Half a second in, the first clip plays; the stop that Cancel makes is no completion of that clip.
            thinkAloud.Cancel();
            for (int frame = 0; frame < 90 && running.Status == UniTaskStatus.Pending; frame++)
            {
                EngineLoop.Tick();
                System.Threading.Thread.Sleep(1);
            }
            Assert.Equal(UniTaskStatus.Succeeded, running.Status);
        }

        [Fact]
        public void APageTimerHoldsNextUntilItEndsAndAVideoThinkAloudPlaysItsVideoBeforeTheEnd()
        {
            BackendServer server = Run("book-page-features", out string log);

            // Next while the timer runs replays its reminder and keeps the page; the second Next turns it; the
            // think-aloud's video is fetched when it is tapped.
            AssertInOrder(log, "> tap NextButton", "[host] audio book-012_timer_reset", "> tap NextButton", "> tap ThinkAloudButton",
                "HEAD /cdn/books/book-012/think_aloud.mp4 -> 200", "> tap FinishBookButton");
            string[] types;
            lock (server.LoggedEvents)
            {
                types = server.LoggedEvents.Where(e => (string)e["data"]?["activity_id"] == "book-012").Select(e => (string)e["type"]).ToArray();
            }
            Assert.Equal(2, types.Count(t => t == "activity.page.start"));
            Assert.InRange(System.Array.IndexOf(types, "video.start"), 0, System.Array.IndexOf(types, "video.complete"));
            AssertWrapUpAfterTheEndThenTheHub(log);
        }
    }
}
