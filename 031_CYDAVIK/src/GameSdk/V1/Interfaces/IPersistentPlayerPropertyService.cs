/*
 * Marks player property keys for persistence for a tracked game, with save, restore from a
 * payload, and reset.
 */
namespace CYDAVIK.GameSdk.V1.Interfaces {
    public interface IPersistentPlayerPropertyService {
        void PersistProperty(string propertyKey);

        void SetTrackedGame(IGame game);
        
        void Save();

        void Restore(IPlayerPropertiesPayload playerPropertiesPayload);

        void Reset();
    }
}
