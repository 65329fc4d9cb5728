/*
 * Provides base MonoBehaviours for game entities. Entity links components and child entities to
 * itself. Entity<T> forwards the untyped Setup call to an overload typed by T.
 */
using CYDAVIK.GameSdk.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.GameSdk.V1.Entities
{
    public class Entity<T> : Entity, IEntity<T> where T : IEntitySettings
    {
        public virtual void Setup(T entitySettings)
        {
        }

        /// <summary>
        /// Sealed so that subclasses override the typed Setup instead. The direct cast throws
        /// InvalidCastException when the settings are not of type T.
        /// </summary>
        public sealed override void Setup(IEntitySettings entitySettings)
        {
            Setup((T) entitySettings);
        }
    }

    public class Entity : MonoBehaviour, IEntity
    {
        public GameObject GameObject => gameObject;

        public Transform Transform => transform;

        public IScene Scene { get; set; }

        public virtual void Setup(IEntitySettings entitySettings)
        {
        }

        public void AttachComponent(IEntityComponent entityComponent)
        {
            // Only sets the component's back-reference. AttachedToEntity is not called here.
            entityComponent.Entity = this;
        }

        public void DetachComponent(IEntityComponent entityComponent)
        {
            // Clears the link only when the component belongs to this entity, so detaching it from
            // another entity does nothing.
            if (entityComponent.Entity != null && entityComponent.Entity == this)
            {
                entityComponent.Entity = null;
            }
        }

        public void AttachChild(IEntity entity)
        {
            // Passing false keeps the child's local position, rotation and scale, placing it
            // relative to this entity.
            entity.Transform.SetParent(Transform, false);
        }

        public void DetachChild(IEntity entity)
        {
            if (entity.Transform.parent == Transform)
            {
                entity.Transform.parent = null;
                // Detaching a direct child also destroys its GameObject. Entities that are not
                // direct children are ignored.
                Destroy(entity.Transform.gameObject);
            }
        }
    }
}
