/*
 * Shadow state: settable view data and an enabled flag.
 */
namespace CYDAVIK.Mastery.Reading.Shared.V1.Shadows
{
    public interface IShadowModel
    {
        ShadowViewData ViewData { get; set; }
        bool IsEnabled { get; set; }
    }
}
