namespace CYDAVIK.TemplatesGameLogic.API.Data
{
    /// <summary>
    /// Addressable keys a template scene's installer binds: the game hierarchy prefab and the
    /// activity controller used when the activity names none.
    /// </summary>
    public class GameSetupData
    {
        public string GameHierarchyAddressableKey { get; }
        public string DefaultActivityControllerAddressableKey { get; }

        public GameSetupData(string gameHierarchyAddressableKey, string defaultActivityControllerAddressableKey)
        {
            GameHierarchyAddressableKey = gameHierarchyAddressableKey;
            DefaultActivityControllerAddressableKey = defaultActivityControllerAddressableKey;
        }
    }
}
