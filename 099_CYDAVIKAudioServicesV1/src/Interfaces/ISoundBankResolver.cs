using UnityEngine;

namespace CYDAVIK.AudioServices.V1.Interfaces
{
    /// <summary>
    /// Finds the bank asset named bankName in a loaded bundle.
    /// </summary>
    public interface ISoundBankResolver
    {
        IRuntimeSoundBank GetSoundBank(AssetBundle assetBundle, string bankName);
    }
}
