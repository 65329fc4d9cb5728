/*
 * Validates a remotely loaded activity by starting it through the remote loader and gathering what
 * the loader's events report into a per-cid ActivityValidationState. ValidateActivity registers
 * the state, starts the activity, then polls that state each frame until the event handlers mark
 * it finished, and finally turns it into an ActivityValidationReport. When a matching catalog
 * event arrives, asset validation runs in the background: the payload becomes ValidationData
 * (template games only), which IAssetValidationService checks. Validity starts true and only ever
 * becomes false, through AddError, a cancellation or a failed asset report.
 */
using CYDAVIK.ActivityRemoteLoader.Loader;
using CYDAVIK.ActivityRemoteLoader.Loader.Data;
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Text;
using Zenject;

namespace AppSpecific.Runtime.Debug.Activity.Validation
{
    /// <summary>
    /// Result handed to callers: whether validation passed, which cid it covered, and the full text
    /// built by GenerateReport.
    /// </summary>
    public struct ActivityValidationReport
    {
        public bool Success;
        public string Cid;
        public string Report;

        public ActivityValidationReport(bool success, string cid, string report)
        {
            Success = success;
            Cid = cid;
            Report = report;
        }
    }

    /// <summary>
    /// Mutable record for one validation run, written by the loader event handlers and read by the
    /// polling loops in ActivityValidationService.
    /// </summary>
    internal class ActivityValidationState
    {
        internal string Cid { get; }
        /// <summary>
        /// Starts true, and nothing in this document sets it back to true once it is cleared.
        /// </summary>
        internal bool IsActivityValid;
        /// <summary>
        /// While false, AddLog and AddError drop their input, so messages from events that arrive
        /// after the report is built are discarded.
        /// </summary>
        internal bool IsValidationRunning;
        internal bool IsActivityPlaying;
        internal bool IsStartActivityPayloadRetrieved;
        internal bool IsActivityCatalogLoaded;
        internal bool IsActivityConfigurationLoaded;
        internal StartActivityPayload ActivityPayload { get; private set; }
        /// <summary>
        /// Replaced whole by ValidateActivityAssets; the empty default makes GenerateReport print
        /// 0/0 when asset validation never ran.
        /// </summary>
        internal AssetValidationReport AssetValidationReport;
        internal StringBuilder Logs { get; private set; }
        internal StringBuilder Errors { get; private set; }

        internal ActivityValidationState(string cid)
        {
            Cid = cid;
            IsActivityValid = true;
            IsValidationRunning = true;
            IsActivityPlaying = false;
            IsStartActivityPayloadRetrieved = false;
            IsActivityCatalogLoaded = false;
            IsActivityConfigurationLoaded = false;
            ActivityPayload = null;
            AssetValidationReport = new();
            Logs = new();
            Errors = new();
        }

        internal void SetActivityPayload(StartActivityPayload payload)
        {
            ActivityPayload = payload;
        }

        internal void AddLog(string log)
        {
            if (IsValidationRunning)
            {
                Logs.AppendLine(log);
            }
        }

        internal void AddError(string error)
        {
            if (IsValidationRunning)
            {
                // Every recorded error also fails the run, which in turn ends
                // WaitUntilValidationCompleted.
                Errors.AppendLine($"Error: {error}");
                IsActivityValid = false;
            }
        }
    }

    internal class ActivityValidationService : IActivityValidationService
    {
        private readonly IActivityRemoteLoaderService _activityRemoteLoaderService;
        private readonly IAssetValidationService _assetValidationService;
        private readonly ITemplateActivityValidationService _templateActivityValidationService;
        /// <summary>
        /// Keyed by cid; entries are not removed here, and a second run with the same cid replaces
        /// the earlier state, so later events update only the newest one.
        /// </summary>
        private Dictionary<string,ActivityValidationState> _validationStates = new();

        /// <summary>
        /// Subscribes to five loader events; the installer binds this class NonLazy, so the
        /// handlers are in place before any validation starts.
        /// </summary>
        public ActivityValidationService(IActivityRemoteLoaderService activityRemoteLoaderService, IAssetValidationService assetValidationService, ITemplateActivityValidationService templateActivityValidationService)
        {
            _activityRemoteLoaderService = activityRemoteLoaderService;
            _activityRemoteLoaderService.StartActivityPayloadRetrieved += OnStartActivityPayloadRetrieved;
            _activityRemoteLoaderService.CatalogLoaded += OnCatalogLoaded;
            _activityRemoteLoaderService.ActivityConfigurationLoaded += OnActivityConfigurationLoaded;
            _activityRemoteLoaderService.ActivityCancelled += OnActivityCancelled;
            _activityRemoteLoaderService.ActivityCompleted += OnActivityCompleted;
            _assetValidationService = assetValidationService;
            _templateActivityValidationService = templateActivityValidationService;
        }

        /// <summary>
        /// With autoPlay false, the loader is started with skipToEnd true and the method waits
        /// until payload, catalog and configuration are all flagged (or the run fails), then
        /// unloads. With autoPlay true it waits for a completion or cancellation event and does not
        /// call UnloadAndEndActivity.
        /// </summary>
        public async UniTask<ActivityValidationReport> ValidateActivity(string cid, bool autoPlay)
        {
            var validationState = new ActivityValidationState(cid);
            // Registered before LoadAndStartActivity so that the handlers, which look states up by
            // cid, find it when the loader raises events during loading.
            _validationStates[cid] = validationState;

            try
            {
                await _activityRemoteLoaderService.LoadAndStartActivity(cid, skipToEnd: !autoPlay);

                if (autoPlay)
                {
                    UnityEngine.Debug.LogWarning("Activity will not yet play itself. A validation report will generate after manual activity playthrough or cancellation.");
                    await WaitUntilActivityPlaythroughCompleted(cid);
                }
                else
                {
                    await WaitUntilValidationCompleted(cid);
                    await _activityRemoteLoaderService.UnloadAndEndActivity();
                }
            }
            catch (Exception ex)
            {
                // Any exception from loading, waiting or unloading becomes an error line, so the
                // method still returns a failed report instead of throwing.
                validationState.AddError(ex.Message);
            }

            // Cleared before the report is built so nothing more is appended to Logs or Errors.
            validationState.IsValidationRunning = false;
            return new ActivityValidationReport(
                validationState.IsActivityValid,
                cid,
                GenerateReport(validationState));
        }

        /// <summary>
        /// Checks once per player-loop frame until OnActivityCompleted or OnActivityCancelled
        /// clears IsActivityPlaying; without either event the wait does not end.
        /// </summary>
        private async UniTask WaitUntilActivityPlaythroughCompleted(string cid)
        {
            if (_validationStates.TryGetValue(cid, out ActivityValidationState validationState))
            {
                validationState.AddLog("Starting Activity Playthrough");
                validationState.IsActivityPlaying = true;
                while (validationState.IsActivityPlaying)
                {
                    await UniTask.Yield();
                }
            }
        }

        private async UniTask WaitUntilValidationCompleted(string cid)
        {
            if (_validationStates.TryGetValue(cid, out ActivityValidationState validationState))
            {
                // Exits as soon as the run is invalid or all three flags are set;
                // IsActivityCatalogLoaded is set only after asset validation finishes, so this
                // also waits for the assets.
                while (validationState.IsActivityValid
                    && (!validationState.IsStartActivityPayloadRetrieved
                        || !validationState.IsActivityCatalogLoaded
                        || !validationState.IsActivityConfigurationLoaded))
                {
                    await UniTask.Yield();
                }
            }
        }

        /// <summary>
        /// Builds a pass/fail header, an asset summary such as "Loaded 3/4 assets (AudioClip: 2/2,
        /// Texture: 1/2)", then the logs and errors if they are not empty.
        /// </summary>
        private string GenerateReport(ActivityValidationState state)
        {
            var assetValidationReport = state.AssetValidationReport;

            StringBuilder validationReport = new StringBuilder();
            validationReport.AppendLine(state.IsActivityValid
                ? $"{state.Cid}: VALIDATION PASSED"
                : $"{state.Cid}: VALIDATION FAILED");
            validationReport.AppendLine($"Loaded {assetValidationReport.ResultToString(assetValidationReport.TotalResults)} assets {assetValidationReport.ResultsByTypeToString()}");

            // Appends the asset report's text onto the state's own builders, so building the
            // report also changes the state's Logs and Errors.
            var logs = state.Logs.Append(assetValidationReport.Logs).ToString().Trim();
            var errors = state.Errors.Append(assetValidationReport.Errors).ToString().Trim();

            if (!string.IsNullOrEmpty(logs))
            {
                validationReport.AppendLine(logs);
            }

            if (!string.IsNullOrEmpty(errors))
            {
                validationReport.AppendLine(errors);
            }

            return validationReport.ToString();
        }

        private void OnActivityCancelled(string cid)
        {
            if (_validationStates.TryGetValue(cid, out ActivityValidationState validationState))
            {
                validationState.AddLog("Cancelled Activity Playthrough");
                // A cancellation counts as a failed validation as well as releasing the
                // playthrough wait.
                validationState.IsActivityValid = false;
                validationState.IsActivityPlaying = false;
            }
        }

        private void OnActivityCompleted(string cid)
        {
            if (_validationStates.TryGetValue(cid, out ActivityValidationState validationState))
            {
                validationState.AddLog("Completed Activity Playthrough");
                validationState.IsActivityPlaying = false;
            }
        }

        /// <summary>
        /// Success stores the payload that ValidateActivityAssets reads later; failure records an
        /// error, which fails the run and ends the wait.
        /// </summary>
        private void OnStartActivityPayloadRetrieved(string cid, bool success, StartActivityPayload payload)
        {
            if (_validationStates.TryGetValue(cid, out ActivityValidationState validationState))
            {
                if (success)
                {
                    validationState.SetActivityPayload(payload);
                    validationState.IsStartActivityPayloadRetrieved = true;
                    return;
                }

                validationState.AddError($"Failed to retrieve StartActivity Payload");
            }
        }

        private void OnCatalogLoaded(string cid, bool success, string catalogURL)
        {
            if (_validationStates.TryGetValue(cid, out ActivityValidationState validationState))
            {
                if (success)
                {
                    // A successful catalog whose URL does not contain the cid is ignored, so the
                    // catalog flag stays unset until a matching catalog event arrives or the run
                    // fails.
                    if (!catalogURL.Contains(cid))
                    {
                        return;
                    }

                    // Started without being awaited (async void); its completion shows only
                    // through IsActivityCatalogLoaded or an error on the state.
                    ValidateActivityAssets(validationState);
                    return;
                }

                validationState.AddError($"Failed to load catalog at {catalogURL}");
            }
        }

        private void OnActivityConfigurationLoaded(string cid, bool success, string addressableKey)
        {
            if (_validationStates.TryGetValue(cid, out ActivityValidationState validationState))
            {
                if (success)
                {
                    validationState.IsActivityConfigurationLoaded = true;
                    return;
                }

                validationState.AddError($"Failed to load ActivityConfiguration with key {addressableKey}");
            }
        }

        private async void ValidateActivityAssets(ActivityValidationState validationState)
        {
            try
            {
                // If the catalog event comes before the payload event, ActivityPayload is still
                // null and the resulting exception is recorded by the catch below.
                var data = await GetActivityValidationData(validationState.ActivityPayload);
                var report = await _assetValidationService.ValidateAssets(data);
                validationState.AssetValidationReport = report;

                // A failed asset report fails the run without adding a line here; its messages
                // come from the asset report's Errors in GenerateReport.
                if(validationState.IsActivityValid
                    && !validationState.AssetValidationReport.Success)
                {
                    validationState.IsActivityValid = false;
                }

                // Set last, so WaitUntilValidationCompleted cannot pass before the asset report is
                // stored.
                validationState.IsActivityCatalogLoaded = true;
            }
            catch (Exception ex)
            {
                validationState.AddError(ex.Message);
            }
        }

        /// <summary>
        /// Non-legacy payloads are read from ActivityInfo as TemplateActivityPayload and expanded
        /// by the template service; legacy games get empty data, which gives 0/0 assets.
        /// </summary>
        private async UniTask<ValidationData> GetActivityValidationData(StartActivityPayload payload)
        {
            if (payload.IsLegacyGame == false)
            {
                var activityInfo = payload.ActivityInfo.ToObject<TemplateActivityPayload>();
                return await _templateActivityValidationService.GetTemplateActivityValidationData(activityInfo);
            }

            return new ValidationData();
        }
    }
}
