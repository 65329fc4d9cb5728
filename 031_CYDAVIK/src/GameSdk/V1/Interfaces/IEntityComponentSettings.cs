namespace CYDAVIK.GameSdk.V1.Interfaces
{
    /// <summary>
    /// Marks the type an entity component's settings are deserialized into.
    /// </summary>
    public interface IEntityComponentSettings
    {
    }
}
