/*
 * Identifies a started level by an instance id string.
 */
namespace CYDAVIK.GameSdk.V1.Interfaces
{
	public interface ILevelInfo
	{
		string InstanceId { get; set; }
	}
}
