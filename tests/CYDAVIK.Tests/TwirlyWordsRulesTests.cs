/*
 * Checks two things about TwirlyWords round data deserialized from JSON with Newtonsoft. First,
 * the action string sets a round's mode and its tutorial flag. Second, the game payload builds
 * choices only for identify-word rounds.
 */
using System.Linq;
using CYDAVIK.Mastery.Reading.TwirlyWords;
using Newtonsoft.Json;
using Xunit;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// TwirlyWords round data: the round's mode comes from its action (a "tutorial_" action plays that mode as a
    /// tutorial), and an identify-word round's choices hold the answer twice, first and again never next to it, with
    /// every distractor.
    /// </summary>
    public class TwirlyWordsRulesTests
    {
        /// <summary>
        /// Each round has the same one word "cat", its three phonemes and three distractors, so
        /// only the action differs between calls.
        /// </summary>
        private static TwirlyWordsRoundDataPayload Round(string action)
        {
            return JsonConvert.DeserializeObject<TwirlyWordsRoundDataPayload>("{\"action\":\"" + action + "\","
                + "\"words\":{\"cat\":{\"word\":\"cat\",\"text\":\"cat\"}},"
                + "\"phonemes\":{\"cat\":[{\"phoneme\":\"k\",\"text\":\"c\"},{\"phoneme\":\"a\",\"text\":\"a\"},{\"phoneme\":\"t\",\"text\":\"t\"}]},"
                + "\"distractors\":{\"cat\":[{\"word\":\"cap\",\"text\":\"cap\"},{\"word\":\"cot\",\"text\":\"cot\"},{\"word\":\"hat\",\"text\":\"hat\"}]}}");
        }

        [Fact]
        public void TheActionNamesTheModeAndATutorialPrefixPlaysItAsATutorial()
        {
            Assert.Equal(TwirlyWordsGameDataPayload.GameMode.build_word, Round("build_word").GameplayMode);
            Assert.False(Round("build_word").IsTutorial);
            Assert.Equal(TwirlyWordsGameDataPayload.GameMode.identify_word, Round("tutorial_identify_word").GameplayMode);
            Assert.True(Round("tutorial_identify_word").IsTutorial);
        }

        [Fact]
        public void AnIdentifyRoundsChoicesHoldTheAnswerTwiceNeverSideBySideWithEveryDistractor()
        {
            // Each of the twenty passes builds a fresh payload, so the same rules are checked over
            // and over.
            for (int run = 0; run < 20; run++)
            {
                var payload = new TwirlyWordsGameDataPayload(new[] { Round("identify_word"), Round("build_word") }, new[] { 0f, 10f });
                string[] words = payload.Rounds[0].AllWords.Select(w => w.Word).ToArray();

                // The three distractors plus the answer twice give five choices.
                Assert.Equal(5, words.Length);
                Assert.Equal("cat", words[0]);
                Assert.Equal(2, words.Count(w => w == "cat"));
                // Index 0 holds "cat", so index 1 must differ for the two copies not to sit side
                // by side.
                Assert.NotEqual("cat", words[1]);
                Assert.Equal(new[] { "cap", "cot", "hat" }, words.Where(w => w != "cat").OrderBy(w => w));
                // The build-word round gets no choices; only the identify-word round does.
                Assert.Null(payload.Rounds[1].AllWords);
            }
        }
    }
}
