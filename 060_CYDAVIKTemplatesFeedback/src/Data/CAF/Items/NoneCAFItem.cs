/*
 * Correct-answer item whose type is None; it holds no data.
 */
namespace CYDAVIK.TemplatesFeedback.Data.CAF.Items
{
    public class NoneCAFItem : CAFItem
    {
        public override CAFType Type => CAFType.None;
    }
}
