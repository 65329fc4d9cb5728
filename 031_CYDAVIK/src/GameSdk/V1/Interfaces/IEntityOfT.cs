/*
 * Entity variant whose Setup takes a concrete settings type T.
 */
namespace CYDAVIK.GameSdk.V1.Interfaces {
    public interface IEntity<T> : IEntity where T : IEntitySettings {
        void Setup(T entitySettings);
    }
}
