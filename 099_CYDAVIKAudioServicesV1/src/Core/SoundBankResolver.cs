using CYDAVIK.AudioServices.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.AudioServices.V1.Core
{
    /// <summary>
    /// Loads the SoundBank asset named bankName from a bundle; null when the bundle has none.
    /// </summary>
    public class SoundBankResolver : ISoundBankResolver
    {
        private readonly ISoundFactory _soundFactory;

        public SoundBankResolver(ISoundFactory soundFactory)
        {
            _soundFactory = soundFactory;
        }

        public IRuntimeSoundBank GetSoundBank(AssetBundle assetBundle, string bankName)
        {
            SoundBank soundBank = assetBundle != null ? assetBundle.LoadAsset<SoundBank>(bankName) : null;
            return soundBank == null ? null : new RuntimeSoundBank(soundBank, _soundFactory);
        }
    }
}
