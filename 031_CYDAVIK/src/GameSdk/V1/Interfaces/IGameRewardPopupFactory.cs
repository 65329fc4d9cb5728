/*
 * Turns a create request into a reward popup view controller, delivered by promise.
 */
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.GameSdk.V1.Interfaces
{
	public interface IGameRewardPopupFactory
	{
		IPromise<IGameRewardPopupViewController> Create(IGameRewardPopupCreateRequest gameRewardPopupCreateRequest);
	}
}
