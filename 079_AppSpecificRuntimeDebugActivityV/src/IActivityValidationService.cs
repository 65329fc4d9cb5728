/*
 * Declares the three services of the validation flow: the public entry point that validates one
 * activity by cid, the asset checker, and the template service that collects asset keys to check.
 */
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Triggers;

namespace AppSpecific.Runtime.Debug.Activity.Validation
{
    public interface IActivityValidationService
    {
        UniTask<ActivityValidationReport> ValidateActivity(string cid, bool autoPlay);
    }

    internal interface IAssetValidationService
    {
        UniTask<AssetValidationReport> ValidateAssets(ValidationData data);
    }

    internal interface ITemplateActivityValidationService
    {
        UniTask<ValidationData> GetTemplateActivityValidationData(TemplateActivityPayload payload);
    }
}
