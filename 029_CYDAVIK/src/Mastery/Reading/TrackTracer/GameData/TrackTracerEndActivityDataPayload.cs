using CYDAVIK.GameSdk.V1.Events;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices;

namespace CYDAVIK.Mastery.Reading.TrackTracer.GameData
{
    /// <summary>
    /// End report of a tracing activity: tracing is finished by every player, so it carries only how
    /// the game ended (won gives PASS, exit gives CANCEL) and no rounds.
    /// </summary>
    internal class TrackTracerEndActivityDataPayload : AdaptiveSimpleScorePayload
    {
        public TrackTracerEndActivityDataPayload(GameEndType gameEndType) : base(gameEndType)
        {
        }
    }
}
