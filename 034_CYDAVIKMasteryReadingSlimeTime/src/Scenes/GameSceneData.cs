/*
 * GameSceneData carries only the name of the entity type to build. GameScene reads that name from
 * its settings, resolves it to a type through ScenePayload and asks the injected factory to create
 * the entity. It attaches the entity when the promise resolves, or logs the name and the exception
 * message on failure.
 */
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.GameSdk.V1.Scenes;
using CYDAVIK.KrakenIoc.Core.V1;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SlimeTime.Scenes
{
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

        /// <summary>
        /// Builds the scene's entity named in the settings from the packet and attaches it.
        /// </summary>
        public override void Setup()
        {
            // Base setup runs first, before the entity is requested.
            base.Setup();

            // Setup does not wait on this promise, so it can return before the entity is attached.
            _entityFactory.Create(this, ScenePayload.GetEntityType(SceneSettings.EntityTypeName))
                .Then(AttachEntity)
                .Catch(exception => Debug.LogError("Could not create scene entity " + SceneSettings.EntityTypeName + ": " + exception.Message));
        }
    }
}
