/*
 * GlobalVO correct-answer item; it carries no data beyond its type.
 */
namespace CYDAVIK.TemplatesFeedback.Data.CAF.Items
{
    public class GlobalVOCAFItem : CAFItem
    {
        public override CAFType Type => CAFType.GlobalVO;
    }
}
