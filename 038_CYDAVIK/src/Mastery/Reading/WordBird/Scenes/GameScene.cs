using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.GameSdk.V1.Scenes;
using CYDAVIK.KrakenIoc.Core.V1;

namespace CYDAVIK.Mastery.Reading.WordBird.Scenes
{
    /// <summary>
    /// Game scene typed to GameSceneData; on setup it builds the entity its settings name and attaches it.
    /// </summary>
    internal class GameScene : Scene<GameSceneData>
    {
        [Inject]
        private IEntityFactory _entityFactory;

        public override void Setup()
        {
            base.Setup();
            _entityFactory.Create(this, ScenePayload.GetEntityType(SceneSettings.EntityTypeName))
                .Then(AttachEntity)
                .Catch(exception => UnityEngine.Debug.LogError("Could not create scene entity " + SceneSettings.EntityTypeName + ": " + exception.Message));
        }
    }
}
