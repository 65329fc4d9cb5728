/*
 * GlobalVO wrong-answer item; it carries no data beyond its type.
 */
namespace CYDAVIK.TemplatesFeedback.Data.WAF.Items
{
    public class GlobalVOWAFItem : WAFItem
    {
        public override WAFType WAFType => WAFType.GlobalVO;
    }
}
