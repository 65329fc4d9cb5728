/*
 * Game data carrying forced play data and whether to force play.
 */
namespace CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices.Interfaces
{
	public interface IGameDataPayload
	{
		ForcedPlayData ForcedPlayData { get; }
		bool ShouldForcePlay { get; }
	}
}
