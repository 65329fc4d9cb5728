/*
 * Lets callers subscribe and unsubscribe typed handlers for reward popup events, where T must
 * derive from GameRewardPopupEvent.
 */
using System;
using CYDAVIK.GameSdk.V1.Events;

namespace CYDAVIK.GameSdk.V1.Interfaces
{
    public interface IGameRewardPopupViewController
    {
        void AddEventListener<T>(EventHandler<T> callback)
            where T : GameRewardPopupEvent;

        void RemoveEventListener<T>(EventHandler<T> callback)
            where T : GameRewardPopupEvent;
    }
}
