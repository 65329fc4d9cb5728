/*
 * Empty data type with no members, so it carries no round settings.
 */
namespace CYDAVIK.TemplatesGameLogic.API.RoundTemplates
{
    public sealed class NoneRoundControllerData
    {
    }
}
