namespace CYDAVIK.Mastery.Reading.Games
{
    using System;
    using CYDAVIK.GameSdk.V1.Events;
    using Activities.Payloads;

    /// <summary>
    /// returned from a finished game, regardless of its completion status.
    /// It has a completion status enum, an exception if there was an exception, and whatever
    /// payload was returned by the game.
    /// </summary>
    public class ReadingGameEndEventArgs : GameEndedEventArgs
    {
        public string ForcedCid { get; private set; }

        public ReadingActivityStartResponse StartPayload { get; private set; }

        public AdaptiveScoringResultsPayload AdaptiveScoringResults { get; private set; }

        /// <summary>
        /// The end type defaults to Complete, so callers that omit it report a finished game.
        /// </summary>
        public ReadingGameEndEventArgs(
            ReadingActivityStartResponse startPayload,
            string forcedCid,
            AdaptiveScoringResultsPayload adaptiveScoringResults,
            GameEndType gameEndType = GameEndType.Complete) : base(gameEndType)
        {
            StartPayload = startPayload;
            ForcedCid = forcedCid;
            AdaptiveScoringResults = adaptiveScoringResults;
        }

        /// <summary>
        /// This overload accepts an exception and passes it with the end type to the base, so
        /// Exception on the result is set from this argument.
        /// </summary>
        public ReadingGameEndEventArgs(
            ReadingActivityStartResponse startPayload,
            string forcedCid,
            AdaptiveScoringResultsPayload adaptiveScoringResults,
            GameEndType gameEndType,
            Exception exception) : base(gameEndType, exception)
        {
            StartPayload = startPayload;
            ForcedCid = forcedCid;
            AdaptiveScoringResults = adaptiveScoringResults;
        }

        /// <summary>
        /// Builds a result with empty start, scoring and forced-activity values, for ends that
        /// carry no game payload; with an empty ForcedCid, a forced jump has no target activity.
        /// </summary>
        public static ReadingGameEndEventArgs CreateDefault(GameEndType gameEndType, Exception exception)
        {
            return new ReadingGameEndEventArgs(ReadingActivityStartResponse.Empty, string.Empty, AdaptiveScoringResultsPayload.Empty, gameEndType, exception);
        }

        public override string ToString()
        {
            // Dereferences StartPayload.ActivityInfo and AdaptiveScoringResults, so a null start
            // payload or scoring result throws here; CreateDefault supplies Empty objects instead
            // of nulls.
            return "ReadingGameEndEventArgs = "
                   + "ForcedCid = " + ForcedCid
                   + ", StartPayload.ActivityInfo.BuildId = " + StartPayload.ActivityInfo.BuildId
                   + ", StartPayload.ActivityInfo.Name = " + StartPayload.ActivityInfo.Name
                   + ", StartPayload.ActivityInfo.Type = " + StartPayload.ActivityInfo.Type
                   + ", StartPayload.ActivityInfo.Label = " + StartPayload.ActivityInfo.Label
                   + ", StartPayload.ActivityInfo.Id = " + StartPayload.ActivityInfo.Id
                   + ", StartPayload.ActivityInstanceId = " + StartPayload.ActivityInstanceId
                   + ", AdaptiveScoringResults.ActivityId = " + AdaptiveScoringResults.ActivityId
                   + ", AdaptiveScoringResults.StarsEarned = " + AdaptiveScoringResults.StarsEarned
                   + ", AdaptiveScoringResults.TicketsEarned = " + AdaptiveScoringResults.TicketsEarned;
        }
    }
}
