namespace CYDAVIK.GameSdk.V1.Interfaces
{
    /// <summary>
    /// The server's answer to a level's end.
    /// </summary>
    public interface IGameLevelEndedResponse
    {
    }
}
