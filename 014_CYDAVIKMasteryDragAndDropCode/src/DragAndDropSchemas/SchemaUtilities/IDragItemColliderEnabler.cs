/*
 * Toggles whatever makes a drag item a target for pointer raycasts.
 */
namespace CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropSchemas.SchemaUtilities
{
    public interface IDragItemColliderEnabler
    {
        void EnableColliders(bool enable);
    }
}
