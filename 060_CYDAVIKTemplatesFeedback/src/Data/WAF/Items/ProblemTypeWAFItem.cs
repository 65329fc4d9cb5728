/*
 * ProblemType wrong-answer item; it holds no data beyond its type.
 */
namespace CYDAVIK.TemplatesFeedback.Data.WAF.Items
{
    public class ProblemTypeWAFItem : WAFItem
    {
        public override WAFType WAFType => WAFType.ProblemType;
    }
}
