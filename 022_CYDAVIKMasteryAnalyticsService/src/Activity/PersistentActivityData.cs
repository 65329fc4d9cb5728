/*
 * Holds the mutable state that the activity service keeps for the current activity and round. The
 * service hands out these same objects, so a change made by any holder is seen by the service and
 * by the video service.
 */
using System.Collections.Generic;
using CYDAVIK.Core.Analytics.Client.Dispatcher;

namespace CYDAVIK.MasteryAnalyticsService.Activity
{
    public class PersistentActivityData
    {
        public string Id { get; set; }
        public string Mode { get; set; }
        public List<EventLogRequest.Event> ScoringEvents { get; set; }
        public bool WasCanceled { get; set; }
        
        [System.Obsolete("Use MasteryActivityAnalyticsService.GetInstanceIdGenerator() instead")]
        public InstanceIdGenerator InstanceIdGenerator { get; set; }
    }
    
    public class PersistentRoundData
    {
        public int RoundIndex { get; set; }
        public string RoundName { get; set; }
        public int QuestionIndex { get; set; }
        public string QuestionMode { get; set; }
        public string QuestionName { get; set; }
        public string QuestionType { get; set; }
        public string QuestionTarget { get; set; }
        /// <summary>
        /// Set to empty values by a question end; null in a round created by a round start until a
        /// question starts.
        /// </summary>
        public string[] QuestionDistractors { get; set; }
    }
}
