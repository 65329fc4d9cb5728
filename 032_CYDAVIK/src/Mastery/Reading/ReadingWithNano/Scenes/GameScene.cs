using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.GameSdk.V1.Scenes;
using CYDAVIK.KrakenIoc.Core.V1;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ReadingWithNano.Scenes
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

    /// <summary>
    /// Builds the one entity named in its settings from the packet. Unlike the shared reading
    /// scene it leaves the game session alone: GameEntryManager starts it.
    /// </summary>
    internal class GameScene : Scene<GameSceneData>
    {
        [Inject] private IEntityFactory _entityFactory;

        public override void Setup()
        {
            base.Setup();

            _entityFactory.Create(this, ScenePayload.GetEntityType(SceneSettings.EntityTypeName))
                .Then(AttachEntity)
                .Catch(exception => Debug.LogError("Could not create scene entity " + SceneSettings.EntityTypeName + ": " + exception.Message));
        }
    }
}
