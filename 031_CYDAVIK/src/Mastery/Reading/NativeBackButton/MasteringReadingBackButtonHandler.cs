/*
 * Keeps a list of back-button listeners and sends a back press to the listener added most
 * recently, unless loading is in progress. A new handler starts with IsLoading set to true, so
 * presses reach no listener until a caller sets it to false.
 */
using System.Collections.Generic;

namespace CYDAVIK.Mastery.Reading.NativeBackButton
{
    public class MasteringReadingBackButtonHandler : IMasteringReadingBackButtonHandler
    {
        private List<IBackButtonListener> _backButtonListeners = new List<IBackButtonListener>();

        public bool IsLoading { get; set; }

        private MasteringReadingBackButtonHandler()
        {
            IsLoading = true;
        }

        public void AddListener(IBackButtonListener listener)
        {
            _backButtonListeners.Add(listener);
        }

        public void RemoveListener(IBackButtonListener listener)
        {
            // Only the first matching entry is removed when the same listener was added more than
            // once.
            if (_backButtonListeners.Contains(listener))
            {
                _backButtonListeners.Remove(listener);
            }
        }

        public void ClearAllListeners()
        {
            _backButtonListeners.Clear();
        }

        private bool OnPresedMasteryBackButton()
        {
            // While loading, or when no listener is registered, this returns true without
            // notifying any listener.
            if (IsLoading || _backButtonListeners.Count <= 0)
            {
                return true;
            }

            // Only the last added listener is asked, and its return value becomes the result.
            // Example: if listeners A and then B were added, only B's OnBackButtonPressed runs.
            return _backButtonListeners[_backButtonListeners.Count - 1].OnBackButtonPressed();
        }

        public void Dispose()
        {
            ClearAllListeners();
        }

    }
}
