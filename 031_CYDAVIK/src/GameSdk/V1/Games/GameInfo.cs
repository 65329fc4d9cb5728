namespace CYDAVIK.GameSdk.V1.Games
{
    using GameSdk.V1.Interfaces;

    /// <summary>
    /// A concrete implementation of <see cref="IGameInfo"/>.
    /// </summary>
    public class GameInfo : IGameInfo
    {
        /// <inheritdoc />
        public int GameActivityId { get; set; }

        /// <inheritdoc />
        public string ActivityInstanceId { get; set; }

        /// <inheritdoc />
        public string ActivityType { get; set; }

        /// <inheritdoc />
        public string ActivityLabel { get; set; }
    }
}
