/*
 * Keeps back button listeners, with an IsLoading flag, removal, clearing and disposal.
 */
namespace CYDAVIK.Mastery.Reading.NativeBackButton
{
    public interface IMasteringReadingBackButtonHandler
    {
        bool IsLoading { get; set; }
        void AddListener(IBackButtonListener listener);
        void RemoveListener(IBackButtonListener listener = null);
        void ClearAllListeners();
        void Dispose();
    }
}
