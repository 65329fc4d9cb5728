/*
 * Adds no data to GameRewardPopupEvent; the type alone tells handlers apart.
 */
namespace CYDAVIK.GameSdk.V1.Events
{
    public class GameRewardPopupClosedEvent : GameRewardPopupEvent
    {
    }
}
