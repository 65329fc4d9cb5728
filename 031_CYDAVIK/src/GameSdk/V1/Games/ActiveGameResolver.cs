/*
 * Holds the one currently active game for whoever resolves it; it starts null and stays so until
 * something assigns it.
 */
namespace CYDAVIK.GameSdk.V1.Games
{
    using CYDAVIK.GameSdk.V1.Interfaces;

    public class ActiveGameResolver : IActiveGameResolver
    {
        /// <inheritdoc />
        public IGame Game
        {
            get;
            set;
        } = null;
    }
}
