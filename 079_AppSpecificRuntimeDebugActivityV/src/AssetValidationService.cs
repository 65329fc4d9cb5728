/*
 * Turns ValidationData into an AssetValidationReport by awaiting every pending audio-clip load,
 * then every texture load, and tallying each resulting Addressables handle. Counts go both to a
 * per-type entry and to the report totals, a failed handle adds an error line and fails the
 * report, and each handle is released once inspected.
 */
using Cysharp.Threading.Tasks;
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace AppSpecific.Runtime.Debug.Activity.Validation
{
    internal class AssetValidationService : IAssetValidationService
    {
        public async UniTask<AssetValidationReport> ValidateAssets(ValidationData data)
        {
            var assetValidationReport = new AssetValidationReport();
            // The loads began when keys were added to ValidationData; these lines only wait for
            // them to finish.
            var audioClipTestResults = await UniTask.WhenAll(data.AudioClips);
            var textureTestResults = await UniTask.WhenAll(data.Textures);

            GetTestResultsByAssetType(audioClipTestResults, assetValidationReport, "AudioClip");
            GetTestResultsByAssetType(textureTestResults, assetValidationReport, "Texture");

            return assetValidationReport;
        }

        private void GetTestResultsByAssetType<T>(AsyncOperationHandle<T>[] handles, AssetValidationReport report, string typeName)
        {
            // An empty asset type adds no ResultsByType entry, so it is left out of the per-type
            // summary.
            if(handles.Length == 0)
            {
                return;
            }

            var testResults = new AssetValidationResult();

            foreach (var result in handles)
            {
                testResults.TotalTests++;
                report.TotalResults.TotalTests++;

                // A handle whose status is neither Succeeded nor Failed counts toward the total
                // but neither passes nor adds an error.
                if (result.Status == AsyncOperationStatus.Succeeded)
                {
                    testResults.SuccessfulTests++;
                    report.TotalResults.SuccessfulTests++;
                }
                else if (result.Status == AsyncOperationStatus.Failed)
                {
                    // An invalid key is reported by the key itself; any other failure uses the
                    // exception message.
                    if (result.OperationException is InvalidKeyException invalidKeyException)
                    {
                        report.Errors.AppendLine($"Failed to load asset with key \"{invalidKeyException.Key}\"");
                    }
                    else
                    {
                        report.Errors.AppendLine(result.OperationException.Message);
                    }

                    report.Success = false;
                }

                // Released after its status is read, dropping the reference this validation held.
                Addressables.Release(result);
            }

            report.ResultsByType[typeName] = testResults;
        }
    }
}
