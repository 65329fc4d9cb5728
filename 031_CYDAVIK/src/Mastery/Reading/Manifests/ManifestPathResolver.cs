/*
 * Builds an activity manifest path by joining type and id with a slash: "quiz" and "42" give
 * "quiz/42".
 */
namespace CYDAVIK.Mastery.Reading.Manifests
{
    public class ManifestPathResolver : IManifestPathResolver
    {
        private const string _manifestFormat = "{0}/{1}";

        public string GetActivityManifestPath(string activityType, string activityId)
        {
            return string.Format(_manifestFormat, activityType, activityId);
        }
    }
}
