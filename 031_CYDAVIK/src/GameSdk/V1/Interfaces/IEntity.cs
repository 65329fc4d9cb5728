/*
 * Scene object wrapping a Unity GameObject and Transform, set up from IEntitySettings, with paired
 * attach and detach calls for components and child entities.
 */
using UnityEngine;

namespace CYDAVIK.GameSdk.V1.Interfaces
{
    public interface IEntity
    {
        GameObject GameObject { get; }
        Transform Transform { get; }
        /// <summary>
        /// Settable from outside; IScene.AttachEntity and DetachEntity are the scene-side
        /// counterparts.
        /// </summary>
        IScene Scene { get; set; }

        void Setup(IEntitySettings entitySettings);
        
        void AttachComponent(IEntityComponent entityComponent);

        void DetachComponent(IEntityComponent entityComponent);

        void AttachChild(IEntity entity);

        void DetachChild(IEntity entity);
    }
}
