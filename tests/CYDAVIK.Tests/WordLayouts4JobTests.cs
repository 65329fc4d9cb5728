using System.Linq;
using Server;
using Xunit;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// The word-layout template workspaces WordSplitter, WordAssociation (dragging and tap mode), WordBreaker and WordLabeler
    /// (070 on 061/063) on the rounds that name GeneralWordAndSyllableRoundController, WordLayoutsRoundController,
    /// WordLabelerRoundController and WordLayout2DRoundController, opened from the word-layouts-4 hub's boxes by
    /// host/inputs/word-splitter.txt, word-association.txt, word-breaker.txt and word-labeler.txt: each round judges a wrong
    /// answer wrong (score 0, its wrong-answer feedback, the retry) and the right one right (score 1, its correct-answer
    /// feedback); the activity then ends on the server once, and the wrap-up and the hub follow.
    /// </summary>
    [Collection("EngineLoop")]
    public class WordLayouts4JobTests : HostJobTests
    {
        [Fact]
        public void WordSplitterJudgesTheDividerAfterRaWrongAndBetweenTheTwoBsRight()
        {
            BackendServer server = Run("word-splitter", out string log);

            AssertInOrder(log, "> drag Divider SplitZone0", "audio SyllableSplitter_PlayButton", "audio SFXIncorrectSubmit",
                "audio SyllableSplitter_WAF1_Global", "> drag Divider SplitZone1", "audio SyllableSplitter_CAF_Global", "audio WordLayouts4_vo_rab",
                "audio WordLayouts4_vo_bit", "audio WordLayouts4_vo_rabbit");
            // The WordBreaker round that follows is solved at once.
            AssertScoresThenEnd(server, log, "7401", "0/0", "1/1", "0/1");
        }

        [Fact]
        public void WordBreakerJudgesCupcakBrokenFromEWrongAndCupBrokenFromCakeRight()
        {
            BackendServer server = Run("word-breaker", out string log);

            AssertInOrder(log, "audio SyllableSplitter_CAF_Global", "audio WordLayouts4_vo_break_cupcake", "> drag Breaker Word", "audio SFXIncorrectSubmit",
                "audio GlobalVo_NiceTryTryAgain", "audio WordLayouts4_vo_break_cupcake", "> drag Breaker QuestionRight", "audio SFXCorrectSubmit",
                "audio WordLayouts4_vo_cup_cake");
            AssertScoresThenEnd(server, log, "7401", "0/1", "0/0", "1/1");
        }

        [Fact]
        public void WordAssociationJudgesTheCatDraggedAndTheMoonTappedWrongAndTheDogAndTheSunRight()
        {
            BackendServer server = Run("word-association", out string log);

            AssertInOrder(log, "> drag Cat BarkZone", "audio WordAssociation_WAF1_Global", "> drag Dog BarkZone", "audio WordAssociation_CAF_Global",
                "audio WordLayouts4_vo_what_is_hot", "> tap Moon", "audio WordAssociation_WAF1_Global", "> tap Sun", "audio WordAssociation_CAF_Global");
            AssertScoresThenEnd(server, log, "7402", "0/0", "1/1", "0/0", "1/1");
        }

        [Fact]
        public void WordLabelerJudgesTheTokensSwappedOnCatWrongThenRightAndKeepsTheRightVowelOnHop()
        {
            BackendServer server = Run("word-labeler", out string log);

            // "cat" on WordLabelerRoundController: both tokens go back and are placed again; "hop" on WordLayout2DRoundController:
            // the vowel on "o" is locked by the feedback, only the consonant is placed again.
            AssertInOrder(log, "> drag Consonant1 Zone1", "> drag Vowel1 Zone2", "audio SFXIncorrectSubmit", "audio CVLabeler_WAF1_Global_1",
                "audio CVLabeler_WAF1_Global_2", "> drag Vowel2 Zone1", "> drag Consonant2 Zone2", "audio CVLabeller_CAF", "audio WordLayouts4_vo_label_hop",
                "> drag Vowel2 Zone2", "audio CVLabeler_WAF1_Global_2", "> drag Consonant1 Zone2", "audio CVLabeller_CAF");
            AssertScoresThenEnd(server, log, "7403", "0/0", "1/1", "0/0", "1/1");
        }

        // (attempt index, score) of each answer in order, then one end on the server, the wrap-up and the hub.
        private static void AssertScoresThenEnd(BackendServer server, string log, string activityId, params string[] attemptsAndScores)
        {
            lock (server.Calls)
            {
                Assert.Equal(attemptsAndScores, server.LoggedEvents.Where(e => (string)e["type"] == "activity.scoring")
                    .Select(e => $"{e["data"]["scoring_info"]["attempt_index"]}/{e["data"]["scoring_info"]["score"]}"));
            }
            AssertEndedOnceThenWrapUpAndHub(server, log, activityId);
        }
    }
}
