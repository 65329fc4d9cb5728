/*
 * Carries the activity id, scene name and pretest value that GameFeatureHandler.Handle reads. The
 * properties have private setters and are set only by the constructor.
 */
namespace CYDAVIK.Mastery.Reading.Games
{
    using FeatureServices.V1.Interfaces;

    /// <summary>
    /// Object Model
    /// </summary>
    public class GameFeatureRequest : IFeatureRequest
    {
        public string ActivityId { get; private set; }

        public string SceneName { get; private set; }
        
        /// <summary>
        /// Passed unchanged to the loading screen's ShowScreen.
        /// </summary>
        public string PretestSingleColorCIDOrEmpty { get; private set; }

        public GameFeatureRequest(string activityId, string sceneName, string pretestSingleColorCIDOrEmpty)
        {
            ActivityId = activityId;
            SceneName = sceneName;
            PretestSingleColorCIDOrEmpty = pretestSingleColorCIDOrEmpty;
        }
    }
}
