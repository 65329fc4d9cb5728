/*
 * Lists the correct-answer feedback kinds; each maps to an item class.
 */
namespace CYDAVIK.TemplatesFeedback.Data.CAF
{
    public enum CAFType
    {
        None,
        DatasetVO,
        GlobalVO
    }
}
