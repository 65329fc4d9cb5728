namespace CYDAVIK.GameSdk.V1.Interfaces
{
    /// <summary>
    /// Marks the type a scene's settings are deserialized into.
    /// </summary>
    public interface ISceneSettings
    {
    }
}
