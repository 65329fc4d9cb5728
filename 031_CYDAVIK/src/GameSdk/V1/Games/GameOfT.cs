namespace CYDAVIK.GameSdk.V1.Games
{
    using CYDAVIK.GameSdk.V1.Interfaces;

    /// <summary>
    /// Game whose settings are typed as T.
    /// </summary>
    public class Game<T> : Game, IGame<T> where T : IGameSettings
    {
        public T Settings { get; set; }

        /// <summary>
        /// Sealed so subclasses override the typed overload. The cast throws if the settings are
        /// not a T. The base Setup runs first, so the game is tracked before the typed setup.
        /// </summary>
        public sealed override void Setup(IGameSettings gameSettings)
        {
            base.Setup(gameSettings);
            Setup((T)gameSettings);
        }

        public virtual void Setup(T gameSettings)
        {
            Settings = gameSettings;
        }
    }
}
