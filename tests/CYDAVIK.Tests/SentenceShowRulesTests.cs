/*
 * Checks Sentence Show rules without scenes. PlayerData builds the game and player data services
 * from level JSON. CheckAnswer builds a practice gameplay controller whose bench slots each hold
 * one word tile, then calls its private answer check by reflection. The tests cover which rounds a
 * level keeps and in what order, how each round's words and sentence are derived, how many rounds
 * must be passed, and when the words in the slots make the right sentence.
 */
using System.Linq;
using System.Reflection;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.SentenceShow.GameData;
using CYDAVIK.Mastery.Reading.SentenceShow.Gameplay;
using CYDAVIK.Mastery.Reading.SentenceShow.PlayerData;
using CYDAVIK.Mastery.Reading.SentenceShow.WordTile;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

namespace CYDAVIK.Tests
{
    [Collection("EngineLoop")]
    public class SentenceShowRulesTests
    {
        /// <summary>
        /// Three rounds, in the order intro, tutorial, practice. The boss test turns "tutorial"
        /// into "practice", which leaves intro, practice, practice.
        /// </summary>
        private const string LevelJson = @"{ ""level_type"": ""practice"", ""rounds"": [
            { ""action"": ""intro"", ""module"": ""M1"", ""correct_answer"": ""The cat sat."", ""tile_words"": [""the"", ""cat"", ""sat""], ""distractors"": [] },
            { ""action"": ""tutorial"", ""module"": ""M1"", ""correct_answer"": ""The cat sat."", ""tile_words"": [""the"", ""cat"", ""sat""], ""distractors"": [""dog""] },
            { ""action"": ""practice"", ""module"": ""M1"", ""correct_answer"": ""A dog ran!"", ""tile_words"": [""a"", ""dog"", ""ran""], ""distractors"": [""cat"", ""sat""] } ] }";

        private static IPlayerDataService PlayerData(string levelJson = LevelJson)
        {
            // The game data service is built and given its level outside the container. The
            // factory then returns that same instance, so the player data service sees the level
            // already set.
            var gameData = new GameDataService();
            gameData.SetLevelData(JsonConvert.DeserializeObject<LevelDataPayload>(levelJson));
            var container = new Container();
            container.Bind<IGameDataService>().FromFactoryMethod(_ => gameData);
            container.Bind<IPlayerDataService>().To<PlayerDataService>();
            var playerData = container.Resolve<IPlayerDataService>();
            // ResetForLevel runs before any round is asked for, as the tests expect from a fresh
            // player.
            playerData.ResetForLevel();
            return playerData;
        }

        /// <summary>Puts the given words on the bench, one slot each, and asks the game whether the sentence is right.</summary>
        private static bool CheckAnswer(IPlayerDataService playerData, params string[] wordsInSlots)
        {
            var controller = new GameObject("Gameplay").AddComponent<PracticeGameplayController>();
            // PlayerDataService is a non-public property declared on the generic base
            // GameplayController<BasicGameplaySettings>, so the lookup has to go through that
            // type.
            typeof(GameplayController<BasicGameplaySettings>).GetProperty("PlayerDataService", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(controller, playerData);
            controller.SpawnLocations = new GameObject("SpawnLocator").AddComponent<SpawnLocator>();
            controller.SpawnLocations.StageLeftPosition = new GameObject("StageLeft").transform;
            // Each word gets its own stage slot with a collider, with TargetIndex equal to the
            // word's position. A tile carrying the word is added to the slot, so the order of the
            // arguments is the order the check sees.
            controller.SpawnLocations.BenchTargets = wordsInSlots.Select((word, slot) =>
            {
                var target = new GameObject("Slot" + slot).AddComponent<TileDropTarget>();
                target.gameObject.AddComponent<BoxCollider>();
                target.isStageTarget = true;
                target.TargetIndex = slot;
                target.Init(null, controller);
                var tile = new GameObject(word).AddComponent<SentenceShowTile>();
                tile.TileText = word;
                tile.TileTransform = tile.transform;
                tile.Collider = tile.gameObject.AddComponent<BoxCollider>();
                target.AddTile(tile);
                return target;
            }).ToArray();

            // The check is private and takes no arguments, so it is invoked by reflection and its
            // result cast to bool.
            return (bool)typeof(PracticeGameplayController).GetMethod("CheckAnswer", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(controller, null);
        }

        [Fact]
        public void TheIntroRoundIsDroppedAndTheRoundsThenComeInOrderUntilTheLast()
        {
            var playerData = PlayerData();

            // The JSON has three rounds but the count is 2, because the intro round is dropped.
            Assert.Equal(2, playerData.RoundsCountInLevel);
            Assert.True(playerData.TryProceedToNextRound());
            playerData.ResetForRound();
            Assert.Equal("tutorial", playerData.Action);
            // The round's tile words come first, then its distractors: the three words of "The cat
            // sat." followed by "dog".
            Assert.Equal(new[] { "the", "cat", "sat", "dog" }, playerData.TileWords);
            Assert.True(playerData.TryProceedToNextRound());
            playerData.ResetForRound();
            // From "A dog ran!" the answer keeps the case of each word and takes off the "!",
            // which becomes Punctuation. SentenceFormat is the lowercased words joined by
            // underscores, "a_dog_ran".
            Assert.Equal(new[] { "A", "dog", "ran" }, playerData.CorrectAnswer);
            Assert.Equal("!", playerData.Punctuation);
            Assert.Equal("a_dog_ran", playerData.SentenceFormat);
            // After the last kept round there is nothing to go on to, so the call returns false.
            Assert.False(playerData.TryProceedToNextRound());
        }

        [Fact]
        public void ABossLevelNeedsFiveRoundsPassedALevelStartingWithATutorialFourAndOnlyTheFirstRoundDecides()
        {
            var tutorialFirst = PlayerData(LevelJson);
            tutorialFirst.TryProceedToNextRound();
            tutorialFirst.ResetForRound();
            tutorialFirst.SetRoundsToPass(true);
            // The first kept round here is the tutorial, which gives 4.
            Assert.Equal(4, tutorialFirst.RoundsToPass);

            var boss = PlayerData(LevelJson.Replace("tutorial", "practice"));
            boss.TryProceedToNextRound();
            boss.ResetForRound();
            boss.SetRoundsToPass(true);
            // The first kept round here is a practice round, which gives 5.
            Assert.Equal(5, boss.RoundsToPass);
            boss.TryProceedToNextRound();
            boss.ResetForRound();
            boss.SetRoundsToPass(false);
            // A second call, on a later round and with false, leaves 5 in place: only the first
            // round sets the count.
            Assert.Equal(5, boss.RoundsToPass);
        }

        [Fact]
        public void TheAnswerIsRightOnlyWhenEverySlotHoldsTheSentencesWordInOrderIgnoringCase()
        {
            var playerData = PlayerData();
            playerData.TryProceedToNextRound();
            playerData.ResetForRound();

            // Checked against the tutorial round "The cat sat.". Case is ignored, but swapping two
            // words or putting the distractor "dog" in a slot makes the answer wrong.
            Assert.True(CheckAnswer(playerData, "the", "cat", "sat"));
            Assert.True(CheckAnswer(playerData, "The", "CAT", "sat"));
            Assert.False(CheckAnswer(playerData, "cat", "the", "sat"));
            Assert.False(CheckAnswer(playerData, "the", "dog", "sat"));
        }
    }
}
