/*
 * Carries the reward popup view controller. It is set once in the constructor and cannot be
 * changed from outside because the setter is private.
 */
using System;
using CYDAVIK.GameSdk.V1.Interfaces;

namespace CYDAVIK.GameSdk.V1.Events
{
    public class GameRewardPopupCreatedEventArgs : EventArgs
    {
        public IGameRewardPopupViewController RewardPopupViewController { get; private set; }

        public GameRewardPopupCreatedEventArgs(IGameRewardPopupViewController rewardPopupViewController)
        {
            RewardPopupViewController = rewardPopupViewController;
        }
    }
}
