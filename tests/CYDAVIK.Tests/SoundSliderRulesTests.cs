/*
 * Checks how SoundSlider game data parsed from inline JSON becomes round targets, offered letters
 * and the teaching list. Game parses a fresh payload on every call.
 */
using System.Linq;
using CYDAVIK.Mastery.Reading.SoundSlider;
using Newtonsoft.Json;
using Xunit;

namespace CYDAVIK.Tests
{
    public class SoundSliderRulesTests
    {
        private const string GameJson = @"{
            ""ShouldTeachPhonemes"": true,
            ""RoundData"": [
                { ""_targetKey"": ""m/mmm"", ""_distractors"": { ""set"": [ { ""Letter"": ""s"", ""Phoneme"": ""sss"" }, { ""Letter"": ""t"", ""Phoneme"": ""t"" } ] } },
                { ""_targetKey"": ""sh/shh"", ""_distractors"": { ""set"": [ { ""Letter"": ""ch"", ""Phoneme"": ""ch"" } ] } },
                { ""_targetKey"": ""m/mmm"", ""_distractors"": { ""set"": [ { ""Letter"": ""a"", ""Phoneme"": ""aa"" } ] } }
            ] }";

        private static SoundSliderGameDataPayload Game() => JsonConvert.DeserializeObject<SoundSliderGameDataPayload>(GameJson);

        [Fact]
        public void RoundOffersTargetFromKeyAmongItsDistractors()
        {
            var round = Game().RoundData[0];

            // The key "m/mmm" splits into the letter m and the phoneme mmm. The offered letters
            // are the distractors in order, with the target last.
            Assert.Equal(new LetterData("m", "mmm"), round.Target);
            Assert.Equal(new[] { "s", "t", "m" }, round.AllLetters.Select(l => l.Letter));
            Assert.False(round.IsSoundSliderV2);
            // Only the second round, whose target sh is two letters long, is expected to be V2.
            Assert.True(Game().RoundData[1].IsSoundSliderV2);
        }

        [Fact]
        public void TeachingCoversEachTargetOnce()
        {
            var game = Game();

            Assert.True(game.ShouldTeachPhonemes);
            // The third round repeats m, so the teaching list holds m and sh once each, in
            // first-seen order.
            Assert.Equal(new[] { new LetterData("m", "mmm"), new LetterData("sh", "shh") }, game.TeachingPhonemes);
        }
    }
}
