using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.GameSdk.V1.Scenes;
using CYDAVIK.KrakenIoc.Core.V1;

namespace CYDAVIK.Mastery.Reading.SlimeTime.Scenes
{
    /// <summary>
    /// Scene settings that carry only the name of the entity type the scene builds.
    /// </summary>
    internal class GameSceneData : ISceneSettings
    {
        public string EntityTypeName { get; private set; }

        public GameSceneData(string entityTypeName)
        {
            EntityTypeName = entityTypeName;
        }
    }

    internal class GameScene : Scene<GameSceneData>
    {
        [Inject] private IEntityFactory _entityFactory;
    }
}
