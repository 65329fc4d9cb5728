/*
 * Unit-checks SoundBlaster's round rules without the engine loop. A three-round level parsed from
 * inline JSON feeds a player-data service resolved through the container, and the boombox reading
 * is built from interface fakes. PlayerData and BoomboxReading build fresh objects on each call,
 * so the facts share no state. The facts step rounds with TryProceedToNextRound and call
 * ResetForRound before reading the current round.
 */
using System;
using System.Reflection;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.SoundBlaster.Blurts;
using CYDAVIK.Mastery.Reading.SoundBlaster.Boombox;
using CYDAVIK.Mastery.Reading.SoundBlaster.GameData;
using CYDAVIK.Mastery.Reading.SoundBlaster.Gameplay.Actions;
using CYDAVIK.Mastery.Reading.SoundBlaster.PlayerData;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

namespace CYDAVIK.Tests
{
    public class SoundBlasterRulesTests
    {
        /// <summary>
        /// The three rounds, in order, are a tutorial_remove round, then a substitute round at
        /// position 0 whose listed phonemes differ from the answer's, then a bonus_card round.
        /// </summary>
        private const string LevelJson = @"{ ""round_data"": [
            { ""word"": ""cat"", ""correct_word"": ""cat"", ""phonemes"": [""/c/"", ""/a/"", ""/t/""], ""correct_phonemes"": [""/c/"", ""/a/"", ""/t/""], ""action"": ""tutorial_remove"" },
            { ""word"": ""bat"", ""correct_word"": ""mat"", ""phonemes"": [""/s/"", ""/p/"", ""/g/"", ""/z/""], ""correct_phonemes"": [""/m/"", ""/a/"", ""/t/""], ""action"": ""substitute"", ""position"": 0 },
            { ""word"": ""dog"", ""correct_word"": ""dog"", ""phonemes"": [""/d/""], ""correct_phonemes"": [""/d/"", ""/o/"", ""/g/""], ""action"": ""bonus_card"" } ] }";

        /// <summary>Stands in for views and blurts: answers the members named in the map, defaults elsewhere.</summary>
        public class Fake : DispatchProxy
        {
            /// <summary>
            /// Maps a member name to its answer. Property getters arrive as get_Name, and a null
            /// answer falls back to the default computed below.
            /// </summary>
            public Func<string, object> Members = _ => null;

            protected override object Invoke(MethodInfo method, object[] args)
            {
                var value = Members(method.Name);
                // Value-type returns other than void get their default (0, false) and everything
                // else gets null, because a null return for a value-typed member cannot be
                // unboxed.
                return value ?? (method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null);
            }
        }

        private static T Make<T>(Func<string, object> members)
        {
            // DispatchProxy.Create needs T to be an interface and takes no arguments, so the map
            // is set on the proxy after it is created.
            var fake = DispatchProxy.Create<T, Fake>();
            ((Fake)(object)fake).Members = members;
            return fake;
        }

        private static IPlayerDataService PlayerData()
        {
            var gameData = new GameDataService();
            gameData.SetLevelData(JsonConvert.DeserializeObject<LevelDataPayload>(LevelJson));
            var container = new Container();
            // The factory hands out this one loaded instance, so any IGameDataService resolved
            // from this container sees the level set above.
            container.Bind<IGameDataService>().FromFactoryMethod(_ => gameData);
            container.Bind<IPlayerDataService>().To<PlayerDataService>();
            var playerData = container.Resolve<IPlayerDataService>();
            // ResetForLevel runs before any round is stepped, and the facts then call
            // TryProceedToNextRound once to reach the first round.
            playerData.ResetForLevel();
            return playerData;
        }

        private static string BoomboxReading(params string[] phonemesInSlots)
        {
            // Only the slot path format is answered, so the other view members return null or
            // their defaults.
            var boombox = new BoomboxController { View = Make<IBoomboxView>(name => name == "get_BlurtSlotPathFormat" ? "Slot{0}" : null) };
            boombox.SetTransform(new GameObject("Boombox").transform);
            boombox.SetupBlurtSlots();
            for (var slot = 0; slot < phonemesInSlots.Length; slot++)
            {
                var phoneme = phonemesInSlots[slot];
                var transform = new GameObject(phoneme ?? "empty").transform;
                if (phoneme != null)
                {
                    // Each non-null phoneme becomes a fake blurt whose Phoneme and Transform are
                    // answered, and a null entry leaves its slot empty. For ("m", null, "t"),
                    // slots 0 and 2 are filled and the reading is "mt".
                    boombox.SetSlotTakenNoUpdate(Make<IBlurtController>(name => name == "get_Phoneme" ? phoneme : name == "get_Transform" ? transform : null), slot, DoNotMove: true);
                }
            }
            return boombox.GetBlurtCombinedString();
        }

        [Fact]
        public void RoundsComeInOrderWithTutorialsCountedAndTheGameEndsAfterTheLast()
        {
            var playerData = PlayerData();

            // There are three rounds in total, and two when the bonus_card round is left out.
            Assert.Equal(3, playerData.RoundsCountInLevel);
            Assert.Equal(2, playerData.RoundsWithoutBonus);
            Assert.True(playerData.TryProceedToNextRound());
            playerData.ResetForRound();
            Assert.True(playerData.IsTutorialRound);
            // The tutorial_remove round is expected to report the plain tutorial action type.
            Assert.Equal(GameplayActionType.tutorial, playerData.CurrentWordActionType);
            Assert.True(playerData.TryProceedToNextRound());
            playerData.ResetForRound();
            Assert.False(playerData.IsTutorialRound);
            Assert.True(playerData.TryProceedToNextRound());
            playerData.ResetForRound();
            Assert.True(playerData.IsBonusRound);
            // Stepping past the third round, the bonus round, returns false, which marks the end
            // of the level.
            Assert.False(playerData.TryProceedToNextRound());
        }

        [Fact]
        public void SubstituteRoundOffersThreeChoicesAndTheAnswerSoundWithoutSlashes()
        {
            var playerData = PlayerData();
            // Two steps land on the substitute round, the second round in the JSON.
            playerData.TryProceedToNextRound();
            playerData.TryProceedToNextRound();
            playerData.ResetForRound();

            Assert.Equal(new[] { "m", "a", "t" }, playerData.CurrentAnswer);
            // The expected choices are the first three listed phonemes without slashes, then the
            // answer's sound at position 0 (m), so /z/ is not offered.
            Assert.Equal(new[] { "s", "p", "g", "m" }, playerData.CurrentChoices);
            Assert.Equal(new[] { "/m/", "/a/", "/t/" }, playerData.CurrentAnswerWithSlashes);
        }

        /// <summary>
        /// The substitution game judges a submit by what the boombox reads (SubstitutionGameplayController compares it with the
        /// answer's sounds run together): its blurts in slot order, an empty slot left out.
        /// </summary>
        [Fact]
        public void TheBoomboxReadsItsBlurtsInSlotOrderLeavingOutEmptySlots()
        {
            Assert.Equal("mat", BoomboxReading("m", "a", "t"));
            Assert.Equal("amt", BoomboxReading("a", "m", "t"));
            Assert.Equal("mt", BoomboxReading("m", null, "t"));
        }
    }
}
