/*
 * Extra widget features the round controller uses when present: a prompt-interrupt event, a retry
 * limit, a start step and a highlight reset.
 */
using System;
using CYDAVIK.TemplatesGameLogic.API.Widgets;
using Cysharp.Threading.Tasks;

namespace CYDAVIK.TemplatesMultipleChoiceReading.Widgets
{
    public interface IMultipleChoiceWidgetController : IWidgetController
    {
        public event Action InteruptPromptVOEvent;
        public int GetMaxRetries { get; }

        UniTask OnStartRound();

        void ResetHighlightAnimations();
    }
}
