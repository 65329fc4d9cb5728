/*
 * Builds an activity manifest path from an activity type and an id.
 */
namespace CYDAVIK.Mastery.Reading.Manifests
{
	public interface IManifestPathResolver
	{
		string GetActivityManifestPath(string activityType, string activityId);
	}
}
