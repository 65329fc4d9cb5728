namespace CYDAVIK.TemplatesGameLogic.API.ActivityTemplates
{
    /// <summary>
    /// Data type of activity controllers that read nothing from the activity template data.
    /// </summary>
    public sealed class EmptyActivityControllerData
    {
    }
}
