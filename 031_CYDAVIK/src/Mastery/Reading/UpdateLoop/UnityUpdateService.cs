/*
 * A persistent Unity object that passes its Update, FixedUpdate and LateUpdate calls on to
 * callbacks registered per UpdateType, together with that step's delta time. Each type starts with
 * an empty delegate, so invoking it needs no null check. The three events are another way to add
 * and remove the same callbacks.
 */
using System.Collections.Generic;
using UnityEngine;
using CYDAVIK.Mastery.Reading.Utilities;

namespace CYDAVIK.Mastery.Reading.UpdateLoop
{
    public class UnityUpdateService : MonoBehaviour, IUpdateService
    {
        public event UpdateCallback OnUpdate
        {
            add => AddUpdateCallback(UpdateType.Normal, value);
            remove => RemoveUpdateCallback(UpdateType.Normal, value);
        }
        public event UpdateCallback OnFixedUpdate
        {
            add => AddUpdateCallback(UpdateType.Fixed, value);
            remove => RemoveUpdateCallback(UpdateType.Fixed, value);
        }
        public event UpdateCallback OnLateUpdate
        {
            add => AddUpdateCallback(UpdateType.Late, value);
            remove => RemoveUpdateCallback(UpdateType.Late, value);
        }
        /// <summary>
        /// Filled in Awake, which Unity runs during AddComponent in Create.
        /// </summary>
        private Dictionary<UpdateType, UpdateCallback> _onUpdateMap;

        public static UnityUpdateService Create()
        {
            var gameObject = new GameObject("UpdateService");
            var result     = gameObject.AddComponent<UnityUpdateService>();

            return result;
        }
        private void Awake()
        {
            _onUpdateMap = new Dictionary<UpdateType, UpdateCallback>();

            // Every UpdateType gets an entry, so indexing by any enum value in the other methods
            // finds one.
            foreach (var type in EnumUtilities.EnumerateValues<UpdateType>())
                _onUpdateMap[type] = _ => {};

            // Keeps the service alive across scene loads.
            DontDestroyOnLoad(gameObject);
        }
        public void AddUpdateCallback(UpdateType type, UpdateCallback callback)
        {
            // Removing first makes adding idempotent: registering the same callback twice still
            // calls it once per step.
            _onUpdateMap[type] -= callback;
            _onUpdateMap[type] += callback;
        }
        public void RemoveUpdateCallback(UpdateType type, UpdateCallback callback)
        {
            _onUpdateMap[type] -= callback;
        }
        private void Update()
        {
            _onUpdateMap[UpdateType.Normal].Invoke(Time.deltaTime);
        }
        private void FixedUpdate()
        {
            _onUpdateMap[UpdateType.Fixed].Invoke(Time.fixedDeltaTime);
        }
        private void LateUpdate()
        {
            _onUpdateMap[UpdateType.Late].Invoke(Time.deltaTime);
        }
        public void Dispose()
        {
            // Unity defers the actual destruction to the end of the frame. Resetting the map to
            // empty delegates stops callbacks from running in the meantime.
            Destroy(this.gameObject);
            foreach (var type in EnumUtilities.EnumerateValues<UpdateType>())
                _onUpdateMap[type] = _ => {};
        }
    }
}
