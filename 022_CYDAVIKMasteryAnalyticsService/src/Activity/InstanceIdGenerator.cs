/*
 * Holds the three nested instance ids that the activity and video analytics services put on their
 * events: activity, round and question. Each Generate call replaces one id with a fresh GUID
 * string. Each Clear call sets it to an empty string, which the services test with IsNullOrEmpty
 * to decide whether a round or question is open.
 */
using System;

namespace CYDAVIK.MasteryAnalyticsService.Activity
{
    public class InstanceIdGenerator
    {
        public string ActivityInstanceId { get; private set; }
        public string RoundInstanceId { get; private set; }
        public string QuestionInstanceId { get; private set; }

        internal void GenerateActivityInstanceId()
        {
            ActivityInstanceId = GenerateNewInstanceId();
        }

        internal void ClearActivityInstanceId()
        {
            ActivityInstanceId = "";
        }

        internal void GenerateRoundInstanceId()
        {
            RoundInstanceId = GenerateNewInstanceId();
        }

        internal void ClearRoundInstanceId()
        {
            RoundInstanceId = "";
        }

        internal void GenerateQuestionInstanceId()
        {
            QuestionInstanceId = GenerateNewInstanceId();
        }

        internal void ClearQuestionInstanceId()
        {
            QuestionInstanceId = "";
        }
        
        private string GenerateNewInstanceId()
        {
            return Guid.NewGuid().ToString();
        }
    }
}
