namespace CYDAVIK.GameSdk.V1.Interfaces
{
    /// <summary>
    /// Marks the type a game packet's "settings" object of a game is deserialized into.
    /// </summary>
    public interface IGameSettings
    {
    }

    /// <summary>
    /// Marks the type a scene's settings are deserialized into.
    /// </summary>
    public interface ISceneSettings
    {
    }

    /// <summary>
    /// Marks the type an entity's settings are deserialized into.
    /// </summary>
    public interface IEntitySettings
    {
    }

    /// <summary>
    /// Marks the type an entity component's settings are deserialized into.
    /// </summary>
    public interface IEntityComponentSettings
    {
    }

    /// <summary>
    /// The server's answer to a level's end.
    /// </summary>
    public interface IGameLevelEndedResponse
    {
    }

    /// <summary>
    /// What a reward popup is made from.
    /// </summary>
    public interface IGameRewardPopupCreateRequest
    {
    }
}
