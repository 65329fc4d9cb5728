namespace CYDAVIK.GameSdk.V1.Interfaces
{
    /// <summary>
    /// Marks the type a game packet's "settings" object of a game is deserialized into.
    /// </summary>
    public interface IGameSettings
    {
    }
}
