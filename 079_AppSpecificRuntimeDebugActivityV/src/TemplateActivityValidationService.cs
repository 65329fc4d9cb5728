/*
 * Collects asset keys to validate from a template activity payload. For game builds it walks the
 * rounds in order, loads each round's controller prefab through Addressables, asks its
 * IRoundController for audio and texture keys, then does the same for each widget through an
 * IWorkspaceController. All keys go into one ValidationData, which starts their loads at once. A
 * missing prefab or component throws, and ActivityValidationService records that exception as a
 * validation error.
 */
using CYDAVIK.TemplatesGameLogic.API.Data;
using CYDAVIK.TemplatesGameLogic.API.Widgets;
using CYDAVIK.TemplatesGameLogic.Interfaces;
using CYDAVIK.TemplatesRuntimeData.API.Data;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json.Linq;
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;
using static AppSpecific.Runtime.Debug.Activity.Validation.TemplateActivityPayload;

namespace AppSpecific.Runtime.Debug.Activity.Validation
{
    internal class TemplateActivityValidationService : ITemplateActivityValidationService
    {
        private async UniTask AddTemplateGameValidationData(RoundsJson roundData, ValidationData dataToValidate)
        {
            foreach(var round in roundData.Rounds)
            {
                // The typed copy supplies the controller key and widgets, while the raw token is
                // what the round controller receives.
                var templateRound = round.ToObject<TemplateRoundData>();

                var roundControllerGameObject = await GetAddressableAsset<GameObject>(templateRound.RoundControllerType);
                // Throws when the key yields nothing or the prefab has no IRoundController, which
                // stops the remaining rounds from being processed.
                if(roundControllerGameObject == null || !roundControllerGameObject.TryGetComponent<IRoundController>(out var roundController))
                {
                    throw new Exception($"Failed to load RoundController: {templateRound.RoundControllerType}");
                }

                var newValidationData = roundController.GetRoundValidationData(round);
                AddValidationData(dataToValidate, newValidationData);

                await AddWidgetValidationData(templateRound, dataToValidate);
            }
        }

        private async UniTask AddWidgetValidationData(TemplateRoundData round, ValidationData dataToValidate)
        {
            foreach (var widget in round.Widgets)
            {
                // Only the addressable key is read from the typed widget data; the workspace
                // controller gets the raw widget token.
                var sharedWidgetData = widget.ToObject<WidgetService.WidgetDataStructure>();

                var workspaceGameObject = await GetAddressableAsset<GameObject>(sharedWidgetData.AddressableKey);
                if (workspaceGameObject == null || !workspaceGameObject.TryGetComponent<IWorkspaceController>(out var workspaceController))
                {
                    throw new Exception($"Failed to load WorkspaceController: {sharedWidgetData.AddressableKey}");
                }

                var newValidationData = workspaceController.GetWorkspaceValidationData(widget);
                AddValidationData(dataToValidate, newValidationData);
            }
        }

        /// <summary>
        /// Appends the key lists without merging, so a key listed twice is loaded and counted
        /// twice.
        /// </summary>
        private void AddValidationData(ValidationData aggregateData, ActivityValidationData newData)
        {
            aggregateData.AddAudioClips(newData.AudioClips);
            aggregateData.AddTextures(newData.Textures);
        }

        public async UniTask<ValidationData> GetTemplateActivityValidationData(TemplateActivityPayload payload)
        {
            var result = new ValidationData();

            // Book, video and any unrecognised build type return empty data, which reports 0/0
            // assets.
            switch (payload.BuildType)
            {
                case TemplateBuildType.Game: await AddTemplateGameValidationData(payload.RoundData, result); break;
                case TemplateBuildType.Book: break;
                case TemplateBuildType.Video: break;
            }

            return result;
        }

        private static class TemplateBuildType
        {
            internal const string Game = "mra-template";
            internal const string Book = "mra-book";
            internal const string Video = "mra-video-template";
        }

        /// <summary>
        /// Reads Result and releases the handle before returning; callers here use the returned
        /// GameObject only to look up a component.
        /// </summary>
        private async UniTask<T> GetAddressableAsset<T>(string key)
        {
            var handle = Addressables.LoadAssetAsync<T>(key);
            await handle;
            var asset = handle.Result;
            Addressables.Release(handle);
            return asset;
        }
    }
}
