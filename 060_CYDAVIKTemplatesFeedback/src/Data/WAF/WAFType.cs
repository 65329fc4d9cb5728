/*
 * Wrong-answer feedback kinds with explicit numeric values, zero meaning None.
 */
namespace CYDAVIK.TemplatesFeedback.Data.WAF
{
    public enum WAFType
    {
        None = 0,
        ProblemType = 1,
        DatasetAnimation = 2,
        ProblemTypeVO = 3,
        DatasetVO = 4,
        GlobalVO = 5
    }
}
