using System.Linq;
using Newtonsoft.Json.Linq;
using Server;
using Xunit;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// The word-layout template workspaces of the word-layouts-5 hubs (070 on 061/063), each opened from its hub box by its
    /// host/inputs script: the workspace judges a wrong answer wrong (score 0, its wrong-answer feedback, the retry) and the
    /// right one right (score 1); the one-round activity then ends on the server once, and the wrap-up and the hub follow.
    /// </summary>
    [Collection("EngineLoop")]
    public class WordLayouts5JobTests : HostJobTests
    {
        [Fact]
        public void SilentEWordBuilderJudgesCkWrongAndSplitsTheAETileAroundKRight()
        {
            BackendServer server = Run("silent-e-word-builder", out string log);

            // The wrong tiles are read back one by one; the right word is read elongated, then whole.
            AssertInOrder(log, "> drag k Slot1", "audio WordLayouts5_ph_c", "audio WordLayouts5_ph_k", "audio WordBuilder_WAF1_Global",
                "> drag a_e Slot1", "> drag k Slot4", "audio WordLayouts5_vo_cake_elongated", "audio SFXCorrectSubmit", "audio WordBuilder_CAF_Global");
            AssertWrongThenRightThenEnd(server, log, "7507");
        }

        [Fact]
        public void WordCompleterCompoundJudgesRainCupWrongAndRainbowRight()
        {
            BackendServer server = Run("word-completer-compound", out string log);

            // The wrong part's own feedback, then the prompt again for the retry; the right word is read with its meaning.
            AssertInOrder(log, "> drag cup SuffixZone", "audio WordLayouts5_vo_cup_feedback", "audio WC_Prompt_Global", "> drag bow SuffixZone",
                "audio WordLayouts5_vo_rainbow", "audio WordLayouts5_vo_rainbow_is");
            AssertWrongThenRightThenEnd(server, log, "7508");
        }

        [Fact]
        public void SortingWordFamiliesJudgesCatUnderOgWrongAndUnderAtRight()
        {
            BackendServer server = Run("sorting-word-families", out string log);

            // The columns' blurts read their families after the prompt; "dog" already under "-og" counts as partly right.
            AssertInOrder(log, "audio WordLayouts5_vo_at", "audio WordLayouts5_vo_og", "> drag cat Column2", "audio SFXIncorrectSubmit",
                "audio Sorting_WAFB1_PartialCorrect", "audio Sorting_WAFB1_Continue", "> drag cat Column1", "audio Sorting_CAF_Global");
            AssertWrongThenRightThenEnd(server, log, "7501");
        }

        [Fact]
        public void SortingLongShortVowelsJudgesTheCakeBlurtUnderShortAWrongAndUnderLongARight()
        {
            BackendServer server = Run("sorting-long-short-vowels", out string log);

            AssertInOrder(log, "audio WordLayouts5_vo_long_a", "> drag Draggable#* Column1", "audio WordLayouts5_word_cake", "audio SFXIncorrectSubmit",
                "audio Sorting_WAFB1_Continue", "> drag Draggable#* Column2", "audio SFXCorrectSubmit", "audio Sorting_CAF_Global");
            AssertWrongThenRightThenEnd(server, log, "7502");
        }

        [Fact]
        public void SortingSyllablePatternsJudgesBaUnderClosedWrongAndUnderOpenRight()
        {
            BackendServer server = Run("sorting-syllable-patterns", out string log);

            AssertInOrder(log, "audio WordLayouts5_vo_open", "> drag ba Column1", "audio SFXIncorrectSubmit", "audio Sorting_WAFB1_PartialCorrect",
                "> drag ba Column2", "audio SFXCorrectSubmit", "audio Sorting_CAF_Global");
            AssertWrongThenRightThenEnd(server, log, "7503");
        }

        [Fact]
        public void ElkoninDeletionJudgesTakingOutTheAWrongAndTakingOutTheHRight()
        {
            BackendServer server = Run("elkonin-deletion", out string log);

            // What is left is read sound by sound: "h t" wrong (its feedback, "hat" read again), "a t" right, then "at" whole.
            AssertInOrder(log, "> drag Blurt1 Options", "audio WordLayouts5_ph_h", "audio WordLayouts5_ph_t", "audio SFXIncorrectSubmit",
                "audio Elkonin_Test_WAFB_ThatDoesntSoundRightTryAgain", "audio WordLayouts5_vo_hat_elongated", "> drag Blurt0 Options",
                "audio WordLayouts5_ph_a", "audio WordLayouts5_ph_t", "audio WordLayouts5_vo_at", "audio SFXCorrectSubmit");
            AssertWrongThenRightThenEnd(server, log, "7504");
        }

        [Fact]
        public void ElkoninBlendingSegmentingDealsTheSoundsOutOfOrderAndJudgesPUWrongAndUPRight()
        {
            BackendServer server = Run("elkonin-blending-segmenting", out string log);

            AssertInOrder(log, "> drag Blurt0 Box0", "audio WordLayouts5_ph_p", "> drag Blurt1 Box1", "audio WordLayouts5_ph_u", "audio SFXIncorrectSubmit",
                "audio Elkonin_Test_WAFB_ThatDoesntSoundRightTryAgain", "> drag Blurt1 Box0", "audio WordLayouts5_ph_u", "audio WordLayouts5_vo_up",
                "audio SFXCorrectSubmit");
            AssertWrongThenRightThenEnd(server, log, "7505");
        }

        [Fact]
        public void ElkoninSubstitution3WordJudgesTheNSoundOnTheFirstBoxWrongAndOnTheLastBoxRight()
        {
            BackendServer server = Run("elkonin-substitution-3-word", out string log);

            AssertInOrder(log, "> drag CABlurt Box0", "audio WordLayouts5_ph_n", "audio WordLayouts5_ph_i", "audio WordLayouts5_ph_g", "audio SFXIncorrectSubmit",
                "audio Elkonin_Test_WAFB_ThatDoesntSoundRightTryAgain", "> drag CABlurt Box2", "audio WordLayouts5_ph_p", "audio WordLayouts5_ph_i",
                "audio WordLayouts5_ph_n", "audio WordLayouts5_vo_pin", "audio SFXCorrectSubmit");
            AssertWrongThenRightThenEnd(server, log, "7506");
        }

        private static void AssertWrongThenRightThenEnd(BackendServer server, string log, string activityId)
        {
            JObject[] scores;
            lock (server.Calls)
            {
                scores = server.LoggedEvents.Where(e => (string)e["type"] == "activity.scoring").ToArray();
            }
            // (attempt index, score): the first attempt wrong, the retry right.
            Assert.Equal(new[] { "0/0", "1/1" }, scores.Select(e => $"{e["data"]["scoring_info"]["attempt_index"]}/{e["data"]["scoring_info"]["score"]}"));
            AssertEndedOnceThenWrapUpAndHub(server, log, activityId);
        }
    }
}
