using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.GameSdk.V1.Scenes;
using CYDAVIK.KrakenIoc.Core.V1;

namespace CYDAVIK.Mastery.Reading.WordBird.Scenes
{
    /// <summary>
    /// Game scene typed to GameSceneData; the entity factory is supplied by injection.
    /// </summary>
    internal class GameScene : Scene<GameSceneData>
    {
        [Inject]
        private IEntityFactory _entityFactory;
    }
}
