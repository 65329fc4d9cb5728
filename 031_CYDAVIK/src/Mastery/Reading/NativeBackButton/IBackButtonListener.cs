/*
 * Receives a native back press and returns a bool result.
 */
namespace CYDAVIK.Mastery.Reading.NativeBackButton
{
    public interface IBackButtonListener
    {
        bool OnBackButtonPressed();
    }
}
