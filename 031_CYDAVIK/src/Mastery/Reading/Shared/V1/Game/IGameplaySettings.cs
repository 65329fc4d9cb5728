/*
 * Entity component settings that also list sound bank keys.
 */
using CYDAVIK.GameSdk.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Game
{
    public interface IGameplaySettings : IEntityComponentSettings
    {
        string[] SoundBankKeys { get; }
    }
}
