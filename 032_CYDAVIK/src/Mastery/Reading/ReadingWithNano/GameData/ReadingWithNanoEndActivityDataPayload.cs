using CYDAVIK.GameSdk.V1.Events;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices;

namespace CYDAVIK.Mastery.Reading.ReadingWithNano.GameData
{
    /// <summary>
    /// End report of a reading: nothing is judged, so it carries only how the game ended
    /// (completed gives PASS, canceled gives CANCEL) and no rounds.
    /// </summary>
    internal class ReadingWithNanoEndActivityDataPayload : AdaptiveSimpleScorePayload
    {
        public ReadingWithNanoEndActivityDataPayload(GameEndType gameEndType) : base(gameEndType)
        {
        }
    }
}
