/*
 * Exposes an audio-service sound config through the game SDK's config interface by forwarding each
 * property to the wrapped config. Values are read on each access, not copied at construction.
 */
using CYDAVIK.AudioServices.V1.Interfaces;
using CYDAVIK.GameSdk.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.Games.Sounds
{
    public class GameSoundConfig : IGameSoundConfig
    {
        private readonly ISoundConfig _soundConfig;

        public GameSoundConfig(ISoundConfig soundConfig)
        {
            _soundConfig = soundConfig;
        }

        public string SoundName => _soundConfig.SoundName;
        public string Layer => _soundConfig.Layer;
        public bool Loop => _soundConfig.Loop;
        public bool DestroyOnComplete => _soundConfig.DestroyOnComplete;
        public float PitchMin => _soundConfig.PitchMin;
        public float PitchMax => _soundConfig.PitchMax;
        public float VolumeMin => _soundConfig.VolumeMin;
        public float VolumeMax => _soundConfig.VolumeMax;
        public float Time => _soundConfig.Time;
        /// <summary>
        /// These enum casts map by underlying numeric value, so each game-SDK enum must keep the
        /// same numbers as its audio-service counterpart for the mapping to hold.
        /// </summary>
        public GameAudioOverlapType OverlapType => (GameAudioOverlapType)_soundConfig.OverlapType;
        public GameAudioOutputChannel OutputChannel => (GameAudioOutputChannel)_soundConfig.OutputChannel;
        public GameAudioClipPlayOrder ClipPlayOrder => (GameAudioClipPlayOrder)_soundConfig.ClipPlayOrder;
    }
}
