using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.GameSdk.V1.Scenes;
using CYDAVIK.KrakenIoc.Core.V1;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.Scenes
{
    /// <summary>
    /// Game scene that uses GameSceneData as its settings.
    /// </summary>
    internal class GameScene: Scene<GameSceneData>
    {
        [Inject] private IEntityFactory _entityFactory;
    }
}
