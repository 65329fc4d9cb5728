/*
 * Saves a game's player properties to the activity service and keeps only the keys marked as
 * persistent. Save takes a snapshot of the current properties, removes the non-persistent ones and
 * queues the payload. The queue is drained one request at a time: the _isSending flag blocks a new
 * send until the previous one succeeds or fails. Restore imports saved properties and marks each
 * of their keys persistent, so later saves keep them. SetTrackedGame must be called before the
 * first Save, because sending reads the game's activity instance id.
 */
using System.Collections.Generic;
using CYDAVIK.ActivityServices.V1.Interfaces;
using CYDAVIK.ActivityServices.V1.Payloads;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.Games
{
    public class PersistentPlayerPropertyService : IPersistentPlayerPropertyService
    {
        /// <summary>
        /// Keys whose properties survive a Save; every other key counts as transient and is
        /// dropped.
        /// </summary>
        private readonly HashSet<string> _persistentPropertyKeys = new HashSet<string>();

        [Inject] 
        private IPlayerProperties _playerProperties;

        [Inject]
        private IActivityService _activityService;
        
        private readonly Queue<IPlayerPropertiesPayload> _propertyStorageQueue;

        private IGame _game;

        private bool _isSending;

        public PersistentPlayerPropertyService()
        {
            _propertyStorageQueue = new Queue<IPlayerPropertiesPayload>();
        }
        
        public void PersistProperty(string propertyKey)
        {
            // A HashSet ignores duplicate adds anyway, so this check only skips a redundant Add.
            if (!_persistentPropertyKeys.Contains(propertyKey))
            {
                _persistentPropertyKeys.Add(propertyKey);
            }
        }

        public void SetTrackedGame(IGame game)
        {
            _game = game;
        }

        public void Save()
        {
            IPlayerPropertiesPayload playerPropertiesPayload = _playerProperties.GetPropertiesPayload();
            // Example: with persistent keys {"a"} and properties a, b and c, only a stays in the
            // queued payload.
            playerPropertiesPayload.Properties.RemoveAll(IsPropertyTransient);
            _propertyStorageQueue.Enqueue(playerPropertiesPayload);
            CheckQueueAndSend();
        }

        private bool IsPropertyTransient(IPlayerPropertyPayload playerPropertyPayload)
        {
            return !_persistentPropertyKeys.Contains(playerPropertyPayload.Key);
        }

        private void CheckQueueAndSend()
        {
            // Nothing is sent while a request is in flight; the completion callbacks call back
            // here to pick up the next queued payload.
            if (!_isSending && _propertyStorageQueue.Count > 0)
            {
                var nextPayload = _propertyStorageQueue.Dequeue();
                // The instance id is read when the payload is sent, not when Save was called.
                SetData(_game.GameInfo.ActivityInstanceId, nextPayload);
            }
        }

        private void SetData(string instanceId, IPlayerPropertiesPayload payload)
        {
            _isSending = true;
            var activityRequest = new ActivitySetDataRequest<IPlayerPropertiesPayload>(instanceId, payload);
            IPromise setDataPromise = _activityService.SetData(activityRequest);
            setDataPromise.Then(TryNextQueueItem);
            // A failed send is dropped and the queue moves on, so one error does not stall later
            // saves.
            setDataPromise.Catch(OnSetDataException);
        }

        private void OnSetDataException(System.Exception exception)
        {
            TryNextQueueItem();
        }

        private void TryNextQueueItem()
        {
            _isSending = false;
            CheckQueueAndSend();
        }

        public void Restore(IPlayerPropertiesPayload playerPropertiesPayload)
        {
            if (playerPropertiesPayload == null)
            {
                return;
            }

            // Properties are imported before their keys are marked persistent; a payload with a
            // null property list is still imported but marks no keys.
            _playerProperties.ImportPropertiesPayload(playerPropertiesPayload);

            if (playerPropertiesPayload.Properties == null)
            {
                return;
            }
            
            foreach (var propertyPayload in playerPropertiesPayload.Properties)
            {
                PersistProperty(propertyPayload.Key);
            }
        }

        public void Reset()
        {
            // Clears only the persistent keys; payloads already in the queue are still sent.
            _persistentPropertyKeys.Clear();
        }
    }
}
