using System;
using CYDAVIK.TemplatesGameLogic.API.Data;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace CYDAVIK.TemplatesGameLogic.Interfaces
{
    /// <summary>
    /// One round of a template activity; the activity controller sets NextRound, which the round
    /// invokes once it is done.
    /// </summary>
    public interface IRoundController
    {
        string GetCameraLayerForInstantiation { get; }
        Action NextRound { get; set; }
        UniTask Init();
        UniTask Deinit();
        UniTask StartRound();
        UniTask EndRound();
        UniTask RetryRound();
        void Destroy();
        ActivityValidationData GetRoundValidationData(JToken data);
    }
}
