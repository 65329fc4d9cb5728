/*
 * Starts, cancels and ends one game's reading activity through the injected reading activity
 * service, and defines the JSON payloads used to report that game's scoring rounds. Initialize
 * must run before any other call, because it stores the game's activity id as a string, and Start,
 * Cancel and End all read that id. Cancel and End stamp the id onto the caller's payload, wrap it
 * in an end request and differ only in which service call they make. Each method hands back the
 * service's promise directly, so callers observe the request's outcome through it.
 */
using CYDAVIK.GameSdk.V1.Events;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Activities;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices.Interfaces;
using CYDAVIK.Mastery.Reading.Activities.Payloads;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices {
  /// <summary>
  /// Bound to one game at a time: a second Initialize replaces the stored game and id for all later
  /// calls.
  /// </summary>
  public class GameActivityService : IGameActivityService {
    [Inject]
    private IReadingActivityService _activityService;

    IGame _game;
    string _gameCid;

    public void Initialize(IGame game) {
      _game = game;
      // Converted once here so every request carries the same string form of the id.
      _gameCid = _game.GameInfo.GameActivityId.ToString();
    }

    /// <summary>
    /// The caller picks the payload type that the start response is deserialized into; the request
    /// carries only the activity id.
    /// </summary>
    public IPromise<ReadingActivityStartResponse<T>> Start<T>() where T : IGameDataPayload {
      var startRequest = new ReadingActivityStartRequest(_gameCid);
      return _activityService.StartActivity<ReadingActivityStartResponse<T>>(startRequest);
    }

    public IPromise<ReadingActivityEndResponse> Cancel<T>(AdaptiveScoringDataPayload<T> adaptiveScoringDataPayload) {
      // Cid must match on API call.
      adaptiveScoringDataPayload.ActivityId = _gameCid;
      ReadingActivityEndRequest<AdaptiveScoringDataPayload<T>> request = new ReadingActivityEndRequest<AdaptiveScoringDataPayload<T>>(adaptiveScoringDataPayload);
      return _activityService.CancelActivity<ReadingActivityEndResponse>(request);
    }

    public IPromise<ReadingActivityEndResponse> End<T>(AdaptiveScoringDataPayload<T> adaptiveScoringDataPayload) {
      // Cid must match on API call.
      adaptiveScoringDataPayload.ActivityId = _gameCid;
      ReadingActivityEndRequest<AdaptiveScoringDataPayload<T>> request = new ReadingActivityEndRequest<AdaptiveScoringDataPayload<T>>(adaptiveScoringDataPayload);
      // Same request as Cancel; only the service method differs.
      return _activityService.EndActivity<ReadingActivityEndResponse>(request);
    }
  }

  /// <summary>
  /// JSON body for end and cancel requests: the activity id, an optional pretest id, and one entry
  /// per round, whose element type the caller chooses.
  /// </summary>
  public class AdaptiveScoringDataPayload<T> {
    [JsonProperty("activity_id")]
    public string ActivityId { get; set; }
    [JsonProperty("user_assessment_pretest_id")]
    public string UserAssessmentPretestId { get; set; }
    [JsonProperty("rounds")]
    public List<T> Rounds { get; set; }

    public AdaptiveScoringDataPayload(List<T> rounds) {
      Rounds = rounds;
    }
  }

  /// <summary>
  /// Payload that reports a single pass, fail or cancel result with an empty rounds list.
  /// </summary>
  public class AdaptiveSimpleScorePayload : AdaptiveScoringDataPayload<object> {
    public string Score { get; private set; }

    /// <summary>
    /// Completed gives "PASS" or "FAIL" according to isPassingScore; Cancel gives "CANCEL";
    /// Exception gives "FAIL" whatever isPassingScore says. Any other end type leaves Score null.
    /// </summary>
    public AdaptiveSimpleScorePayload(GameEndType gameEndType, bool isPassingScore = true) : base(new List<object>()) {
      switch (gameEndType) {
        case GameEndType.Completed:
          Score = isPassingScore ? "PASS" : "FAIL";
          break;
        case GameEndType.Cancel:
          Score = "CANCEL";
          break;
        case GameEndType.Exception:
          Score = "FAIL";
          break;
      }
    }
  }
}
