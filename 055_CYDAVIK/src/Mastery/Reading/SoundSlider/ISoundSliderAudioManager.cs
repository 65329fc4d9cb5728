/*
 * Contract for playing and stopping named sounds; both play methods return promises so callers can
 * sequence audio.
 */
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.SoundSlider {
    public interface ISoundSliderAudioManager {
        IPromise Play(string soundName);
        IPromise PlayWithDelays(string soundName, float delay = 0, float waitAfter = 0.25f);
        void Stop(string soundName);
    }
}
