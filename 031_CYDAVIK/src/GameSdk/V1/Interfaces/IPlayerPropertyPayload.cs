/*
 * One player property held as strings: its key, type name and value text.
 */
namespace CYDAVIK.GameSdk.V1.Interfaces
{
	public interface IPlayerPropertyPayload
	{
		string Key { get; set; }
		string Type { get; set; }
		string Value { get; set; }
	}
}
