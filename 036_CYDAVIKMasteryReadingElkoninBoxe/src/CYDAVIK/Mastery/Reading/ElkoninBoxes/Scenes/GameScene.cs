using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.GameSdk.V1.Scenes;
using CYDAVIK.KrakenIoc.Core.V1;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.Scenes
{
    #region Settings
    /// <summary>
    /// Settings passed to GameScene, holding the name of the entity type to use.
    /// </summary>
    internal class GameSceneData : ISceneSettings
    {
        public string EntityTypeName { get; private set; }
        
        public GameSceneData(string entityTypeName)
        {
            EntityTypeName = entityTypeName;
        }
    }
    #endregion

    #region Scene
    /// <summary>
    /// Adds no behaviour beyond its base. It only receives an injected entity factory.
    /// </summary>
    internal class GameScene: Scene<GameSceneData>
    {
        [Inject]
        private IEntityFactory _entityFactory;
    }
    #endregion
}
