/*
 * Variant of the scoring payload that also takes a numeric pretest id and stores it as a string
 * under the JSON key "user_assessment_pretest_id".
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices {

  public class PretestAdaptiveScoringDataPayload<T> : AdaptiveScoringDataPayload<T> {
    [JsonProperty("user_assessment_pretest_id")] 
    public string UserAssessmentPretestID { get; set; }

    public PretestAdaptiveScoringDataPayload(List<T> rounds, int userAssessmentPretestID) : base(rounds) {
      Rounds = rounds;
      UserAssessmentPretestID = userAssessmentPretestID.ToString();
    }
  }
}
