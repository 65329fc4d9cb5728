using UnityEngine;

namespace CYDAVIK.AudioServices.V1.Interfaces
{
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
}
