using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CYDAVIK.Reading.BlurtService.Shared;
using Newtonsoft.Json.Linq;
using Server;
using UnityEngine;
using Xunit;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// The word-layout template rounds WordCompleter, Elkonin (substitution) and TimedWordID (070 on 061/063) opened from the
    /// hub's boxes by host/inputs/word-completer.txt, elkonin-layout.txt and timed-word-id.txt: each workspace judges a wrong
    /// answer wrong (its wrong-answer feedback, the retry) and the right one right (its correct-answer feedback); the one-round
    /// activity then ends on the server once, and the wrap-up and the hub follow.
    /// </summary>
    [Collection("EngineLoop")]
    public class WordLayouts2JobTests : HostJobTests
    {
        [Fact]
        public void WordCompleterJudgesReHappyWrongAndUnhappyRight()
        {
            BackendServer server = Run("word-completer", out string log);

            // (attempt index, score): the first attempt wrong, the retry right.
            AssertScores(server, "0/0", "1/1");
            AssertInOrder(log, "audio WC_WAF1_Global", "> drag un PrefixZone", "audio WC_CAF_Global");
            AssertEndedOnceThenWrapUpAndHub(server, log, "7021");
        }

        [Fact]
        public void ElkoninJudgesTheHSoundOnTheLastBoxWrongAndOnTheFirstBoxRight()
        {
            BackendServer server = Run("elkonin-layout", out string log);

            AssertScores(server, "0/0", "1/1");
            // The wrong word is read sound by sound ("c a h"), its feedback plays and "c a t" is read again for the retry; the right
            // one is read as "h a t".
            AssertInOrder(log, "audio WordLayouts2_ph_h", "audio SFXIncorrectSubmit", "audio Elkonin_Test_WAFB_ThatDoesntSoundRightTryAgain",
                "audio WordLayouts2_ph_t", "> drag CABlurt Box0", "audio WordLayouts2_ph_h", "audio WordLayouts2_ph_a", "audio WordLayouts2_ph_t",
                "audio WordLayouts2_vo_hat", "audio SFXCorrectSubmit");
            AssertEndedOnceThenWrapUpAndHub(server, log, "7022");
        }

        [Fact]
        public void ElkoninRightAnswerKeepsTheBlurtsHandsLinkedFromTheElongatedIntoTheNormalRead()
        {
            // Counts each blurt's link-up animations: the elongated and the normal read are one linked read.
            var linkUps = new Dictionary<Blurt, int>();
            var linkingUp = new Dictionary<Blurt, bool>();
            FieldInfo animator = typeof(Blurt).GetField("_animator", BindingFlags.NonPublic | BindingFlags.Instance);
            EngineLoop.Update += () =>
            {
                foreach (Blurt blurt in UnityEngine.Object.FindObjectsOfType<Blurt>())
                {
                    bool now = ((Animator)animator.GetValue(blurt)).GetCurrentAnimatorStateInfo(0).IsName("LinkUp");
                    linkUps[blurt] = linkUps.GetValueOrDefault(blurt) + (now && !linkingUp.GetValueOrDefault(blurt) ? 1 : 0);
                    linkingUp[blurt] = now;
                }
            };
            Run("elkonin-layout", out _);

            Assert.Equal(new[] { 1, 1, 1 }, linkUps.Values.Where(n => n > 0));
        }

        [Fact]
        public void TimedWordIDJudgesATapOnDogWrongAndATapOnCatRightAndEndsARoundOfThreeWrongTaps()
        {
            BackendServer server = Run("timed-word-id", out string log);

            // Round 1: a wrong tap plays its feedback (the prompt again) and the round goes on; the right tap ends it (score 1).
            // Round 2: the third wrong tap ends it with the third feedback (the right word shown), three retries (score 0) and
            // the move on.
            AssertScores(server, "0/1", "0/0", "1/0", "2/0", "3/1");
            AssertInOrder(log, "> waittap dog", "audio SFXIncorrectSubmit", "audio WordLayouts2_vo_find_cat", "> waittap cat", "audio SFXCorrectSubmit",
                "audio WordLayouts2_vo_find_hen", "> waittap fox", "audio SFXIncorrectSubmit", "audio TimedWordID_WAF3_Global", "audio WordLayouts2_vo_hen");
            AssertEndedOnceThenWrapUpAndHub(server, log, "7023");
        }

        private static void AssertScores(BackendServer server, params string[] attemptsAndScores)
        {
            JObject[] scores;
            lock (server.Calls)
            {
                scores = server.LoggedEvents.Where(e => (string)e["type"] == "activity.scoring").ToArray();
            }
            // Events sent in one frame (a round ended by its last miss) may reach the server in either order.
            Assert.Equal(attemptsAndScores.OrderBy(s => s), scores.Select(e => $"{e["data"]["scoring_info"]["attempt_index"]}/{e["data"]["scoring_info"]["score"]}").OrderBy(s => s));
        }
    }
}
