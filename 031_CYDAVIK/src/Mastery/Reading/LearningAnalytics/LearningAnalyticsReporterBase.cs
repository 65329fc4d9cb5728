/*
 * Base for reporters that pair a start event with the time it began so that the end can be
 * measured. It holds the injected analytics service and slots for round, question and drag starts.
 */
using System;

using CYDAVIK.KrakenIoc.Core.V1;

using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events.Interactions;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using CYDAVIK.Mastery.Reading.Utilities.Collections;

namespace CYDAVIK.Mastery.Reading.LearningAnalytics
{
    public class LearningAnalyticsReporterBase
    {
        [Inject]
        protected ILearningAnalyticsService LearningAnalyticsService { get; private set; }

        protected MutableTuple<RoundStartEvent, DateTime> RoundStartInfo { get; set; }
        protected MutableTuple<QuestionStartEvent, DateTime> QuestionStartInfo { get; set; }
        protected MutableTuple<DragBeginInteractionEvent, DateTime> DragBeginInfo { get; set; }

        protected UnitStartFields PopulateUnitStartFields<T>(MutableTuple<T, DateTime> mutableTuple)
        {
            // Item1 must be an AnalyticsUnitEvent: for any other type the as-cast yields null and
            // reading UnitName throws.
            var unitStartEvent = mutableTuple.Item1 as AnalyticsUnitEvent;
            var unitStartFields = new UnitStartFields()
            {
                UnitName = unitStartEvent.UnitName,
                UnitSequenceIndex = unitStartEvent.UnitSequenceIndex,
                UnitUuid = unitStartEvent.UnitUuid,
                Duration = this.GetDurationFromTuple(mutableTuple)
            };

            mutableTuple = null;
            return unitStartFields;
        }

        protected long GetDurationFromTuple<T>(MutableTuple<T, DateTime> mutableTuple)
        {
            // Milliseconds from the stored start time to now, truncated by the cast: a start
            // 2.5005 s ago gives 2500.
            return (long)(DateTime.Now - mutableTuple.Item2).TotalMilliseconds;
        }
    }
}
