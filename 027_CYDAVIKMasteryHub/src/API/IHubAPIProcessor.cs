/*
 * Public entry point for fetching hub state; MasteryHubInstaller binds it to HubAPIProcessor.
 */
using CYDAVIK.MasteryHub.Data;
using Cysharp.Threading.Tasks;

namespace CYDAVIK.MasteryHub.API
{
    public interface IHubAPIProcessor
    {
        UniTask<HubInfo> Get();
    }
}
