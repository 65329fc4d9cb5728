/*
 * Sends game events of any type, with a separate SendSecured path.
 */
namespace CYDAVIK.GameSdk.V1.Interfaces {
    public interface IGameEventService {
        void Send<T>(T gameEvent);
        void SendSecured<T>(T gameEvent);
    }
}
