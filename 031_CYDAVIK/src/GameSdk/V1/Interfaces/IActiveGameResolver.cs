/*
 * Holds one IGame reference, readable and replaceable through Game.
 */
namespace CYDAVIK.GameSdk.V1.Interfaces {
    public interface IActiveGameResolver {
        IGame Game { get; set; }
    }
}
