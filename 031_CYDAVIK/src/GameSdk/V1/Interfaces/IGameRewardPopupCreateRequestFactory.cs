/*
 * Builds a reward popup create request from a game and the response that ILevelService.EndLevel
 * resolves with.
 */
namespace CYDAVIK.GameSdk.V1.Interfaces
{
    public interface IGameRewardPopupCreateRequestFactory
    {
        IGameRewardPopupCreateRequest Create(
            IGame game,
            IGameLevelEndedResponse gameLevelEndedResponse);
    }
}
