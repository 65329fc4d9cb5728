/*
 * Activity details: a numeric activity id, an instance id, a label and a type string.
 */
namespace CYDAVIK.GameSdk.V1.Interfaces {
    public interface IGameInfo {
        int GameActivityId { get; set; }
        string ActivityInstanceId { get; set; }
        string ActivityLabel { get; set; }
        string ActivityType { get; set; }
    }
}
