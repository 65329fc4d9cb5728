using UnityEngine;

namespace CYDAVIK.AudioServices.V1.Interfaces
{
    /// <summary>
    /// The configs of a bank's sounds, by name.
    /// </summary>
    public interface ISoundBank
    {
        ISoundConfig GetSoundConfig(string soundName);
        ISoundConfig[] GetAllConfigs();
    }

    /// <summary>
    /// A loaded bank that makes its sounds.
    /// </summary>
    public interface IRuntimeSoundBank
    {
        ISoundBank SoundBank { get; }
        /// <summary>
        /// A new sound made from the named config, or null when the bank has none.
        /// </summary>
        ISound GetSound(string soundName);
        bool HasSound(string soundName);
        ISoundConfig[] GetAllConfigs();
    }

    /// <summary>
    /// Finds the bank asset named bankName in a loaded bundle.
    /// </summary>
    public interface ISoundBankResolver
    {
        IRuntimeSoundBank GetSoundBank(AssetBundle assetBundle, string bankName);
    }

    public interface ISoundFactory
    {
        ISound Create(ISoundConfig config, AudioClip[] clips);
    }
}
