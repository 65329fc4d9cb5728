/*
 * Locates sound banks: content items are cached by bank key, LoadBank loads a bank by promise,
 * loaded banks can be fetched or checked, and GetBankWithSound finds the bank that holds a sound
 * key.
 */
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Audio
{
    public interface IGameSoundBankLocator
    {
        void CacheContentItem(string soundBankKey, IContentItemPayload soundBankContentItem);

        IPromise<IGameSoundBank> LoadBank(string soundBankKey);
        
        IGameSoundBank GetLoadedBank(string soundBankKey);
        
        bool IsBankLoaded(string soundBankKey);
        
        string GetBankWithSound(string soundKey);
    }
}
