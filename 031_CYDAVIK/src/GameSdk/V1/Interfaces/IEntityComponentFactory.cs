/*
 * Adds, resolves, or gets-or-adds components on plain GameObjects or on entities. Entity overloads
 * require T to implement IEntityComponent and accept optional settings that default to null.
 * GameObject overloads take no settings.
 */
using UnityEngine;

namespace CYDAVIK.GameSdk.V1.Interfaces {
    public interface IEntityComponentFactory {
        T AddComponent<T>(GameObject gameObject) where T : Component;
        T AddComponent<T>(
            IEntity entity,
            IEntityComponentSettings settings = null) where T : Component, IEntityComponent;

        /// <summary>
        /// The GameObject overload of ResolveComponent has no constraint on T at all, unlike
        /// AddComponent, so T may be an interface type.
        /// </summary>
        T ResolveComponent<T>(GameObject gameObject);
        T ResolveComponent<T>(
            IEntity entity,
            IEntityComponentSettings settings = null) where T : IEntityComponent;

        /// <summary>
        /// The GetOrAdd overloads keep the Component constraint that adding a component needs.
        /// </summary>
        T GetOrAddComponent<T>(GameObject gameObject) where T : Component;
        T GetOrAddComponent<T>(
            IEntity entity,
            IEntityComponentSettings settings = null) where T : Component, IEntityComponent;

        /// <summary>
        /// childTransformPath names a child beneath the entity; the overload below instead takes an
        /// explicit root GameObject for that path.
        /// </summary>
        T GetOrAddComponentOnChild<T>(
            IEntity entity,
            string childTransformPath,
            IEntityComponentSettings settings = null) where T : Component, IEntityComponent;
        
        T GetOrAddComponentOnChild<T>(
            IEntity entity,
            GameObject rootGameObject,
            string childTransformPath,
            IEntityComponentSettings settings = null) where T : Component, IEntityComponent;
    }
}
