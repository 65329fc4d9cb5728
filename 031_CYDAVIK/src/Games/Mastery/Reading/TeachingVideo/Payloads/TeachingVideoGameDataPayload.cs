/*
 * Game data payload for the teaching video game that adds nothing to GameDataPayload.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices.Interfaces;

namespace CYDAVIK.Games.Mastery.Reading.TeachingVideo.Payloads
{
    public class TeachingVideoGameDataPayload : GameDataPayload
    {
    }
}
