using CYDAVIK.GameSdk.V1.Events;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.ReadingWithNano.GameData;
using CYDAVIK.Mastery.Reading.ReadingWithNano.PlayerData;
using Newtonsoft.Json;
using Xunit;

namespace CYDAVIK.Tests
{
    public class ReadingWithNanoRulesTests
    {
        private static IPlayerDataService PlayerWithRounds(string levelJson)
        {
            var container = new Container();
            container.Bind<IGameDataService>().To<GameDataService>().AsSingleton();
            container.Bind<IPlayerDataService>().To<PlayerDataService>().AsSingleton();
            container.Resolve<IGameDataService>().SetLevelData(JsonConvert.DeserializeObject<LevelDataPayload>(levelJson));
            var player = container.Resolve<IPlayerDataService>();
            player.ResetForLevel();
            return player;
        }

        [Fact]
        public void RoundsOfTheStartPayloadArePlayedInOrderThenTheLevelEnds()
        {
            var player = PlayerWithRounds(@"{ ""round_data"": [ {}, {} ] }");

            Assert.Equal(2, player.RoundsCountInLevel);
            Assert.True(player.TryProceedToNextRound());
            Assert.Equal(0, player.CurrentRoundIndex);
            Assert.True(player.TryProceedToNextRound());
            Assert.False(player.TryProceedToNextRound());
            Assert.Equal(1, player.CurrentRoundIndex);
        }

        [Fact]
        public void LevelWithoutRoundsNeverStartsARound()
        {
            Assert.False(PlayerWithRounds(@"{ ""round_data"": [] }").TryProceedToNextRound());
        }

        [Fact]
        public void NothingIsJudgedTheEndReportsOnlyCompletedOrCanceled()
        {
            var completed = new ReadingWithNanoEndActivityDataPayload(GameEndType.Completed);
            var canceled = new ReadingWithNanoEndActivityDataPayload(GameEndType.Canceled);

            Assert.Equal("PASS", completed.Score);
            Assert.Equal("CANCEL", canceled.Score);
            Assert.Empty(completed.Rounds);
        }
    }
}
