using System.Linq;
using static CYDAVIK.Core.Analytics.Client.Dispatcher.EventLogRequest;
using CYDAVIK.Core.Analytics.Events.Mastery.Activity;
using CYDAVIK.MasteryAnalyticsService.Activity;

namespace CYDAVIK.ActivityRemoteLoader.Loader.Utils
{
    /// <summary>
    ///		Utility class with utility functions for local score calculations
    /// </summary>
    public static class ScoringUtils
    {
        /// <summary>
        ///     Method to calculate the correct amount of stars to award the user
        /// </summary>
        /// <param name="activityAnalyticsData"> Activity data containing local scoring events </param>
        /// <returns> Integer between 1-3 indicating how many stars were earned </returns>
        public static int CalculateStars(PersistentActivityData activityAnalyticsData)
        {
            // Default the correct percentage to 100
            var correctPercentage = 100d;
            
            // Obtain all the scoring data
            var scoringEvents = activityAnalyticsData.ScoringEvents
                .FindAll(e => e.Data is ActivityScoringEvent);

            // Check to see if there were any scoring events
            if (scoringEvents.Count > 0)
            {
                // Obtain the count of all the scoring events
                var scoringEventsCount = scoringEvents.Count;

                // Get all the events of the ActivityScoringEvent type in a List
                var allEvents = scoringEvents.Select(e => (ActivityScoringEvent)e.Data).ToList();

                // Obtain a list of only events that have the score value as 1
                var correctEvents = allEvents.FindAll(e => e.ScoringInfo.Score == 1);

                // Set the correct percentage to the count of correct Events / scoring events count
                correctPercentage = correctEvents.Count * 100d / scoringEventsCount;
            }

            // Calculate final number of stars
            var stars = 3;
            // Example: 7 correct out of 10 is 70%, which gives 2 stars; 77% or more gives 3; below
            // 50% gives 1. With no scoring events the result is 100%, so 3 stars.
            if (correctPercentage < 50)
                stars = 1;
            else if (correctPercentage < 77) stars = 2;

            // Return the star count
            return stars;
        }
    }
}
