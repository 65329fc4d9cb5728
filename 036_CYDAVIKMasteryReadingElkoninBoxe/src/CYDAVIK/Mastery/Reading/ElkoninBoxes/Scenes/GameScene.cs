/*
 * Defines a settings type holding an entity type name and a scene built from it. On Setup, the
 * scene asks the injected IEntityFactory to build that entity and attaches it once it is built.
 */
using CYDAVIK.GameSdk.V1.Extensions;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.GameSdk.V1.Scenes;
using CYDAVIK.KrakenIoc.Core.V1;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.Scenes
{
    #region Settings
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
    /// Builds the scene's entity, named in the settings, from the packet and attaches it.
    /// </summary>
    internal class GameScene: Scene<GameSceneData>
    {
        [Inject]
        private IEntityFactory _entityFactory;

        public override void Setup()
        {
            base.Setup();

            // The entity type is looked up by name through ScenePayload.GetEntityType. A failed
            // creation is only logged with Debug.LogError, and no entity is attached.
            _entityFactory.Create(this, ScenePayload.GetEntityType(SceneSettings.EntityTypeName))
                .Then(AttachEntity)
                .Catch(exception => Debug.LogError("Could not create scene entity " + SceneSettings.EntityTypeName + ": " + exception.Message));
        }
    }
    #endregion
}
