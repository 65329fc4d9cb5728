/*
 * Exposes the setup data nested in ClickableModel.
 */
namespace CYDAVIK.Mastery.Reading.Ui.Clickables
{
    public interface IClickableModel
    {
        ClickableModel.SetupData Data { get; }
    }
}
