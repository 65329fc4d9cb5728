/*
 * Lets a caller ask a workspace whether its answer can be checked yet.
 */
namespace CYDAVIK.WordLayouts.Widgets.Interfaces
{
    public interface IBuilderTemplatesWorkspaceController
    {
        bool IsReadyToCheckAnswer();
    }
}
