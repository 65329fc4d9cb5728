/*
 * Exposes one fixed numeric error code through IApiErrorCodes, so callers can compare API error
 * values against ActivityIncomplete instead of writing 500011 themselves.
 */
using CYDAVIK.Mastery.Reading.ApiServices;

namespace CYDAVIK.Mastery.Reading.ApiServices
{
    public class ApiErrorCodes : IApiErrorCodes
    {
        #region Activity Complete API

        private const int _activityIncomplete = 500011;

        #endregion
        
        #region Public Methods

        public int ActivityIncomplete
        {
            get { return _activityIncomplete; }
        }

        #endregion
    }
}
