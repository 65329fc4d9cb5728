using System.Linq;
using Newtonsoft.Json.Linq;
using Server;
using Xunit;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// The book player's videos and sequence quiz (057) from the app: host/inputs/book-sequence.txt starts book-003. Its
    /// intro video plays before the first page; on the last page a wrong order is scored 0 and plays its feedback, the
    /// right order is scored 1 and plays the correct sequence; Finish plays the outro and its "yes" video, then the
    /// activity ends, the wrap-up shows, then the hub.
    /// </summary>
    [Collection("EngineLoop")]
    public class BookSequenceJobTests : HostJobTests
    {
        [Fact]
        public void TheIntroPlaysThenAWrongOrderGetsItsFeedbackTheRightOneItsSequenceAndTheOutroEndsTheBook()
        {
            BackendServer server = Run("book-sequence", out string log);
            JObject[] events;
            lock (server.LoggedEvents)
            {
                events = server.LoggedEvents.Where(e => (string)e["data"]?["activity_id"] == "book-003").ToArray();
            }
            string[] types = events.Select(e => (string)e["type"]).ToArray();
            int rightDrag = log.IndexOf("> drag SeqSeed Slot1");
            int finish = log.IndexOf("> tap FinishBookButton");

            // The videos in turn: the intro, to its end before the first page starts; the outro and its "yes" video.
            Assert.Equal(new[] { "book-003_intro", "book-003_outro", "book-003_outro_yes" },
                events.Where(e => (string)e["type"] == "video.start").Select(e => (string)e["data"]["video_id"]));
            Assert.True(System.Array.IndexOf(types, "video.complete") < System.Array.IndexOf(types, "activity.page.start"));
            // Wrong order: scored 0, the incorrect sound and the question's feedback before the second try.
            Assert.Equal(new[] { 0, 1 }, events.Where(e => (string)e["type"] == "activity.scoring").Select(e => (int)e["data"]["scoring_info"]["score"]));
            int incorrect = log.IndexOf("[host] audio book-003_incorrect_sfx");
            Assert.InRange(incorrect, log.IndexOf("> tap SubmitButton"), rightDrag);
            Assert.InRange(log.IndexOf("[host] audio book-003_q1_wafb"), incorrect, rightDrag);
            // Right order: the correct sequence and no incorrect sound.
            int correct = log.IndexOf("[host] audio book-003_correct_sfx");
            Assert.InRange(correct, rightDrag, finish);
            Assert.InRange(log.IndexOf("[host] audio book-003_great_job", rightDrag), correct, finish);
            Assert.DoesNotContain("[host] audio book-003_incorrect_sfx", log.Substring(rightDrag));
            // Finish: the outro, then the yes/no question; "yes" plays its video; each video plays to its end.
            int yes = log.IndexOf("> tap YesButton");
            Assert.InRange(log.IndexOf("[host] audio BookPlayer_comprehension_yes", finish), finish, yes);
            Assert.True(log.IndexOf("HEAD /cdn/books/book-003/outro_yes.mp4 -> 200") > yes);
            Assert.Equal(3, types.Count(t => t == "video.complete"));
            lock (server.ActivityEnds)
            {
                Assert.Equal("book-003", (string)Assert.Single(server.ActivityEnds)["activity_id"]);
            }
            Assert.True(log.IndexOf("scene MasteryWrapUp loaded") < log.LastIndexOf("scene MasteryHub loaded"));
        }
    }
}
