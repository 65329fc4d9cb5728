/*
 * Provides the base MonoBehaviour for components attached to entities. EntityComponent holds the
 * owning entity and an injected log service, and offers overridable hooks. EntityComponent<T>
 * checks the untyped settings against T and stores them in Settings through the typed Setup.
 */
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.GameSdk.V1.Entities
{
    public class EntityComponent<T> : EntityComponent, IEntityComponent<T> where T : IEntityComponentSettings
    {
        public T Settings { get; set; }

        /// <summary>
        /// Overrides should call the base method, or Settings stays unset.
        /// </summary>
        public virtual void Setup(T entityComponentSettings)
        {
            Settings = entityComponentSettings;
        }

        public sealed override void Setup(IEntityComponentSettings entityComponentSettings)
        {
            // On a type mismatch Settings stays unchanged and the failure goes to LogService as a
            // fatal message instead of an exception.
            if (entityComponentSettings is T settings)
            {
                Setup(settings);
            }
            else
            {
                LogService.FatalFormat("GameSdk: Could not cast settings type from {0} to {1} in componentType {2}!",
                    entityComponentSettings.GetType(), typeof(T), GetType());
            }
        }
    }

    public class EntityComponent : MonoBehaviour, IEntityComponent
    {
        public IEntity Entity { get; set; }

        /// <summary>
        /// Set by the container through [Inject]. The mismatch branch of
        /// EntityComponent&lt;T&gt;.Setup depends on it being filled.
        /// </summary>
        [Inject] public ILogService LogService { get; set; }

        /// <summary>
        /// Use for passing custom settings to a component before setup
        /// </summary>
        public virtual void Setup(IEntityComponentSettings entityComponentSettings)
        {
        }

        /// <summary>
        /// Run custom code when attached to an entity
        /// </summary>
        public virtual void AttachedToEntity(IEntity entity)
        {
        }

        /// <summary>
        /// Run custom code when removed
        /// </summary>
        public virtual void DetachedFromEntity()
        {
        }
    }
}
