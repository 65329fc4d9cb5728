/*
 * Holds the outcome of asset validation: an overall pass flag, successful/total counts overall and
 * per asset type, and log and error text that ActivityValidationService merges into its report.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace AppSpecific.Runtime.Debug.Activity.Validation
{
    internal class AssetValidationReport
    {
        internal bool Success;
        internal AssetValidationResult TotalResults;
        internal Dictionary<string, AssetValidationResult> ResultsByType;
        internal StringBuilder Logs;
        internal StringBuilder Errors;

        public AssetValidationReport()
        {
            Success = true;
            TotalResults = new();
            ResultsByType = new();
            Logs = new();
            Errors = new();
        }

        /// <summary>
        /// Entries AudioClip 2/2 and Texture 1/2 give "(AudioClip: 2/2, Texture: 1/2)"; with no
        /// entries the result is an empty string rather than "()".
        /// </summary>
        internal string ResultsByTypeToString()
        {
            var result = string.Join(", ", ResultsByType.Select(entry => $"{entry.Key}: {ResultToString(entry.Value)}"));

            if (!string.IsNullOrEmpty(result))
            {
                return $"({result})";
            }

            return "";
        }

        /// <summary>
        /// Formats successful over total, e.g. 3 of 4 gives "3/4".
        /// </summary>
        internal string ResultToString(AssetValidationResult result)
        {
            return $"{result.SuccessfulTests}/{result.TotalTests}";
        }

    }

    internal class AssetValidationResult
    {
        internal int TotalTests;
        internal int SuccessfulTests;

        public AssetValidationResult()
        {
            TotalTests = 0;
            SuccessfulTests = 0;
        }

    }
}
