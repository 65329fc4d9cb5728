namespace CYDAVIK.GameSdk.V1.Interfaces
{
    /// <summary>
    /// Marks the type an entity's settings are deserialized into.
    /// </summary>
    public interface IEntitySettings
    {
    }
}
