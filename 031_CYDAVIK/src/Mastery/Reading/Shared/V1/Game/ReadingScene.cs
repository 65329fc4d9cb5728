/*
 * After base setup, initializes the game session with this game and its configured name. It then
 * builds the scene's main entity from the payload's entity type and attaches it. Both steps are
 * handed to a promise Sequence in that order. Any failure while building the entity is logged and
 * fails the returned promise.
 */
using CYDAVIK.GameSdk.V1.Extensions;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.GameSdk.V1.Scenes;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.GameSession;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Game
{
    public class ReadingScene : Scene<ReadingSceneData>
    {
        [Inject] private IEntityFactory _entityFactory;
        [Inject] private IGameSessionService _gameSessionService;

        public override void Setup()
        {
            base.Setup();
            
            new Promise()
                .Sequence(
                    InitializeGameSession,
                    CreateSceneEntity);
        }

        private IPromise InitializeGameSession()
        {
            return _gameSessionService.Initialize(Game, SceneSettings.GameName);
        }

        private IPromise CreateSceneEntity()
        {
            Promise promise = new Promise();
            // A null payload entry skips the factory and fails the promise straight away.
            IEntityTypePayload entityTypePayload = ScenePayload.GetEntityType(SceneSettings.SceneEntityName);

            if (entityTypePayload != null)
            {
                _entityFactory.Create(this, entityTypePayload)
                    .Then(entity =>
                    {
                        // The returned promise resolves before the entity is attached.
                        promise.Resolve();

                        AttachEntity(entity);
                    })
                    .Catch(exception => OnSceneEntityFailed(exception, promise));
            }
            else
            {
                OnSceneEntityFailed(new System.Exception("Entity type did not load from packet."), promise);
            }
            
            return promise;
        }
        
        /// <summary>
        /// Logs the exception message, then fails the given promise with it.
        /// </summary>
        private void OnSceneEntityFailed(System.Exception exception, IPromise promise)
        {
            Debug.LogError("Packet has problems.  Could not create scene entity.  Exception = " + exception.Message);
            promise.Fail(exception);
        }
    }
}
