/*
 * Named sound lookup; one overload also returns the sound's config, and HasSound checks a name
 * first.
 */
namespace CYDAVIK.GameSdk.V1.Interfaces
{
    public interface IGameSoundBank
    {
        IGameSound GetSound(string soundName);
        IGameSound GetSound(string soundName, out IGameSoundConfig config);

        bool HasSound(string soundName);

        IGameSoundConfig[] GetAllConfigs();
    }
}
