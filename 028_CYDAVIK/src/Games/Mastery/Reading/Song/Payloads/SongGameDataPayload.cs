/*
 * Empty payload type that serves only as the song controller's game-data type argument.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices.Interfaces;

namespace CYDAVIK.Games.Mastery.Reading.Song.Payloads
{
    internal class SongGameDataPayload : GameDataPayload
    { }
}
