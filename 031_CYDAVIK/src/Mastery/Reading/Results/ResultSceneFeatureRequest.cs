/*
 * Carries the inputs for one results-screen request: the scene to open and the activity start
 * response that the controller's Setup receives.
 */
using CYDAVIK.FeatureServices.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Activities.Payloads;

namespace CYDAVIK.Mastery.Reading.Results
{
    public class ResultSceneFeatureRequest : IFeatureRequest
    {
        public string SceneName { get; private set; }

        public ReadingActivityStartResponse ActivityStartResponse { get; private set; }

        public ResultSceneType ResultSceneType { get; set; }

        /// <summary>
        /// The scene type defaults to Mixed and, unlike the other two values, can be changed after
        /// construction.
        /// </summary>
        public ResultSceneFeatureRequest(string sceneName, ReadingActivityStartResponse activityStartResponse, ResultSceneType type = ResultSceneType.Mixed)
        {
            SceneName = sceneName;
            ActivityStartResponse = activityStartResponse;
            ResultSceneType = type;
        }
    }
}
