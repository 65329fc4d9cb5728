using System;
using CYDAVIK.TemplatesGameLogic.API.Data;
using CYDAVIK.TemplatesGameLogic.API.Events;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace CYDAVIK.TemplatesGameLogic.API.Widgets
{
    /// <summary>
    /// The widget the player answers in; the round asks it whether the input is valid and correct.
    /// </summary>
    public interface IWorkspaceController : IWidgetController
    {
        event EventHandler<InputChangeEventArgs> InputChange;
        bool IsInputValid();
        bool IsCorrect();
        UniTask OnHighlightCorrectAnswer();
        UniTask OnHighlightWrongAnswer();
        UniTask OnReset();
        UniTask ShowCorrectAnswer();
        ActivityValidationData GetWorkspaceValidationData(JToken data);
    }
}
