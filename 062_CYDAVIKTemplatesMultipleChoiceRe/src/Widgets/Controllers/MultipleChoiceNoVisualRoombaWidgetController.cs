/*
 * Configures a no-visual multiple-choice round with a fixed voice-over for the third wrong-answer
 * feedback, a reduced item scale and no extra start-of-round work.
 */
using CYDAVIK.TemplatesMultipleChoiceReading.Widgets.Data;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CYDAVIK.TemplatesMultipleChoiceReading.Widgets.Controllers
{
    public class MultipleChoiceNoVisualRoombaWidgetController : MultipleChoiceWidgetController<MultipleChoiceNoVisualWidgetData>
    {
        /// <summary>
        /// Always supplies the same voice-over key and returns true, so the third wrong-answer
        /// feedback always has a line to play.
        /// </summary>
        protected override bool GetWafbVoThree(out string vo)
        {
            vo = "Global_WAF2_NiceTry";
            return true;
        }

        protected override Vector3 ItemScale => new Vector3(0.45f, 0.45f, 0.45f);

        protected override UniTask StartRound() => UniTask.CompletedTask;
    }
}
