/*
 * Wrong-answer item whose type is None; it holds no data.
 */
namespace CYDAVIK.TemplatesFeedback.Data.WAF.Items
{
    public class NoneWAFItem : WAFItem
    {
        public override WAFType WAFType => WAFType.None;
    }
}
