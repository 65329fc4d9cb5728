/*
 * Builds a text prompt with highlight markup for a text-option round. One label shows the plain
 * prompt, and an overlay label shows the same text with the target phrase highlighted. On the
 * third wrong answer, the hint phrase is highlighted as well. Both marked strings are built once
 * in OnInit and reused.
 */
using CYDAVIK.TemplatesMultipleChoiceReading.Widgets.Data;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;

namespace CYDAVIK.TemplatesMultipleChoiceReading.Widgets.Controllers
{
    public class MultipleChoiceTextTextWidgetController : MultipleChoiceWidgetController<MultipleChoiceTextTextWidgetData>
    {
        [SerializeField]
        private Color _promptHighlight;
        [SerializeField]
        private TextMeshPro _promptLabel;
        [SerializeField]
        private TextMeshPro _promptHighlightLabel;
        
        private string _highlightedPromptText;
        private string _highlightedPromptAndHintText;
        private string _plainText;

        protected override async UniTask OnInit()
        {
            //Prompt
            var highlightedPromptText = "<mark=#" + ColorUtility.ToHtmlStringRGBA(_promptHighlight) + ">" + Data.PromptTextHighlight + "</mark>";
            // Every occurrence of PromptTextHighlight is wrapped in a mark tag with an 8-digit
            // RGBA hex colour. Example: "the cat sat" with highlight "cat" becomes "the
            // <mark=#RRGGBBAA>cat</mark> sat". string.Replace throws when the old value is null or
            // empty, so the highlight text must be non-empty.
            _highlightedPromptText = Data.PromptText.Replace(Data.PromptTextHighlight, highlightedPromptText);
            
            //Hint
            var highlightedHintText = "<mark=#" + ColorUtility.ToHtmlStringRGBA(_promptHighlight) + ">" + Data.HintTextHighlight + "</mark>";
            // This builds on the already highlighted prompt, so the result carries both marks. The
            // same non-empty requirement applies to HintTextHighlight.
            _highlightedPromptAndHintText = _highlightedPromptText.Replace(Data.HintTextHighlight, highlightedHintText);
            
            _plainText = Data.PromptText;
            
            _promptHighlightLabel.text = _highlightedPromptText;
            _promptLabel.text = _plainText;
            
            await base.OnInit();
        }

        /// <summary>
        /// More than three options shrink the items to 0.8. Three or fewer, or missing data, keep
        /// them at 1.
        /// </summary>
        protected override Vector3 ItemScale => Data?.MultipleChoiceOptions != null && Data.MultipleChoiceOptions.Count > 3 ? new Vector3(0.8f, 0.8f, 0.8f) : new Vector3(1f, 1f, 1f);

        protected override UniTask StartRound() => UniTask.CompletedTask;

        protected override async UniTask WrongAnswerFeedbackThree()
        {
            // The hint highlight is swapped in before the base feedback, so it is visible while
            // that feedback plays.
            _promptHighlightLabel.text = _highlightedPromptAndHintText;
            await base.WrongAnswerFeedbackThree();
        }
    }
}
