using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Server;
using UnityEngine;
using Xunit;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// The book player's multiple-choice quiz (057) from the app: host/inputs/book-quiz.txt starts book-002, whose page 1
    /// holds two questions. A wrong answer plays its feedback, "I don't know" the second feedback, the right answer the
    /// correct sequence; the page turns forward only after the quiz, then back and forward, and the book ends.
    /// </summary>
    [Collection("EngineLoop")]
    public class BookQuizJobTests : HostJobTests
    {
        [Fact]
        public void TheQuizAnswersPlayTheirSequencesAndThePageTurnsOnlyAfterIt()
        {
            BackendServer server = Run("book-quiz", out string log);
            int wrong = log.IndexOf("> tap Q1Rock");
            int idk = log.IndexOf("> tap IDKButton");
            int right = log.IndexOf("> tap Q2Bed");

            Assert.True(wrong >= 0 && idk > wrong && right > idk);
            // Wrong answer: the incorrect sound and the option's own feedback, before "I don't know".
            Assert.InRange(log.IndexOf("audio book-002_q1_rock_waf", wrong), wrong, idk);
            // "I don't know": the second feedback (look back, then the answer), before question 2.
            Assert.InRange(log.IndexOf("audio book-002_look_back", idk), idk, right);
            Assert.InRange(log.IndexOf("audio book-002_q1_answer", idk), idk, right);
            // Right answer: the correct sequence and no incorrect sound.
            int great = log.IndexOf("audio book-002_great_job", right);
            Assert.True(log.IndexOf("audio book-002_correct_sfx", right) > right && great > right);
            Assert.DoesNotContain("audio book-002_incorrect_sfx", log.Substring(right));
            // Next on page 1 did nothing before the quiz: the page's end comes after the correct sequence.
            Assert.True(Regex.Matches(log.Substring(0, great), "\"type\":\"activity.page.end\"").Count == 1);
            // Pages 0, 1, 2, back to 1, forward to 2.
            Assert.Equal(5, Regex.Matches(log, "\"type\":\"activity.page.start\"").Count);
            lock (server.Calls)
            {
                Assert.Contains("POST /Activity/End/ -> 200 sentry-trace", server.Calls);
            }
        }

        [Fact]
        public void AfterAWrongAnswerAndReopeningTheQuizSubmitWaitsForANewPick()
        {
            Run("book-quiz-reopen", out string log);
            int reopened = log.IndexOf("> tap MiracleButton");
            int pick = log.IndexOf("> tap Q1Fish");

            Assert.True(reopened >= 0 && pick > reopened);
            // The tap on submit before a new pick sends nothing: no second feedback for the option already taken out.
            Assert.DoesNotContain("audio book-002_look_back", log.Substring(reopened, pick - reopened));
            Assert.True(log.IndexOf("audio book-002_correct_sfx", pick) > pick);
        }
    }
}
