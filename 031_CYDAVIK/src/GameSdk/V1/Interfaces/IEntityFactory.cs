/*
 * Builds entities for a scene from an entity type payload: one overload resolves a promise, the
 * other wraps a GameObject the caller already has and returns directly.
 */
using UnityEngine;

namespace CYDAVIK.GameSdk.V1.Interfaces
{
    public interface IEntityFactory
    {
        CYDAVIK.Promises.V1.Interfaces.IPromise<IEntity> Create(IScene scene,
            IEntityTypePayload entityTypePayload);
        
        IEntity Create(IScene scene,
            GameObject gameObject,
            IEntityTypePayload entityTypePayload);
    }
}
