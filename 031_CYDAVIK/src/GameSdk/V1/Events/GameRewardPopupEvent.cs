/*
 * Empty base class for the reward popup event arguments.
 */
using System;

namespace CYDAVIK.GameSdk.V1.Events
{
    public class GameRewardPopupEvent : EventArgs
    {
    }
}
