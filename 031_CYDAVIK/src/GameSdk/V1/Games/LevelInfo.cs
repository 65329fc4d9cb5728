namespace CYDAVIK.GameSdk.V1.Games
{
    using GameSdk.V1.Interfaces;

    /// <summary>
    /// A concrete implementation of <see cref="ILevelInfo"/>.
    /// </summary>
    public class LevelInfo : ILevelInfo
    {
        /// <inheritdoc />
        public string InstanceId { get; set; }

        /// <summary>
        /// Constructs a LevelInfo.
        /// </summary>
        /// <param name="instanceId">THe instance ID.</param>
        public LevelInfo(string instanceId)
        {
            // Stores the instance ID as given.
            InstanceId = instanceId;
        }
    }
}
