/*
 * The two sorting dropzone kinds; Blurt is 0, the default value.
 */
namespace CYDAVIK.WordLayouts.Widgets.Sorting
{
    public enum SortingDropzoneType
    {
        Blurt,
        Image
    }
}
