/*
 * Describes one content item; LoadType is a raw string, while GetLoadType returns the
 * ContentLoadType enum.
 */
namespace CYDAVIK.GameSdk.V1.Interfaces
{
	public interface IContentItemPayload
	{
		string BundleName { get; set; }
		string ContentPath { get; set; }
		string LoadType { get; set; }
		string Name { get; set; }

		ContentLoadType GetLoadType();
	}
}
