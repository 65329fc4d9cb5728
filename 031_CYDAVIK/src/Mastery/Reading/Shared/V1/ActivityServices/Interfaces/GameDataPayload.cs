/*
 * Start-response payload that can name an activity to play next, and a flag that is true only when
 * that id is present and non-empty.
 */
using Newtonsoft.Json;

namespace CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices.Interfaces {
  public class ForcedPlayData {
    [JsonProperty("NEXT")]
    public string ForcePlayCID { get; set; }
  }
  public class GameDataPayload : IGameDataPayload {
    [JsonProperty("forced_play")]
    public ForcedPlayData ForcedPlayData { get; private set; }

    public bool ShouldForcePlay => ForcedPlayData != null && !string.IsNullOrEmpty(ForcedPlayData.ForcePlayCID);
  }
}
