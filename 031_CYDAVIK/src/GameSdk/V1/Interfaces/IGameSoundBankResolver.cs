/*
 * Finds a named sound bank inside a loaded asset bundle.
 */
using UnityEngine;

namespace CYDAVIK.GameSdk.V1.Interfaces
{
    public interface IGameSoundBankResolver
    {
        IGameSoundBank GetSoundBank(AssetBundle assetBundle, string bankName);
    }
}
