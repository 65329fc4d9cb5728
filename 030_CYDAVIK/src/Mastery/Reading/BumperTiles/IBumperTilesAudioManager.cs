/*
 * Plays, delays and stops named sounds, with an optional variable; play methods return promises
 * that callers can chain on.
 */
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.BumperTiles
{
    public interface IBumperTilesAudioManager
    {
        IPromise Play(string soundName, string variable = "");
        /// <summary>
        /// The delay defaults to 0 and waitAfter to 0.25.
        /// </summary>
        IPromise PlayWithDelays(string soundName, string variable = "", float delay = 0, float waitAfter = .25f);
        IPromise PlayExcitedSFX();
        void Stop(string soundName, string variable = "");
    }
}
