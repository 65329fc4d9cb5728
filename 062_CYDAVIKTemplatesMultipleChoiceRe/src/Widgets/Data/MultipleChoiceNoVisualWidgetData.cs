/*
 * Widget data variant that adds nothing to the shared multiple-choice fields.
 */
namespace CYDAVIK.TemplatesMultipleChoiceReading.Widgets.Data
{
    public class MultipleChoiceNoVisualWidgetData : MultipleChoiceWidgetData
    {
    }
}
