/*
 * Behaviour piece bound to an IEntity: configured through Setup and told when it is attached or
 * detached, with Entity pointing back to its owner.
 */
using Newtonsoft.Json;

namespace CYDAVIK.GameSdk.V1.Interfaces {
    public interface IEntityComponent {
        IEntity Entity { get; set; }

        void Setup(IEntityComponentSettings entityComponentSettings);
        
        void AttachedToEntity(IEntity entity);
        
        void DetachedFromEntity();
    }
}
