/*
 * Holds the retry settings for API requests: a timeout of 6 and 3 attempts until Setup replaces
 * them. Enabled is always true, since nothing in the class writes _enabled.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ApiServices
{
    public class ApiRetryRequestHelper : IApiRetryRequestHelper
    {
        private bool _enabled = true;
        private float _timeoutDuraton = 6f;
        private int _maxAttempts = 3;

        public bool Enabled
        {
            get { return _enabled; }
        }

        public float TimeOutDuration
        {
            get { return _timeoutDuraton; }
        }
        
        public int MaxAttempts
        {
            get { return _maxAttempts; }
        }
        
        /// <summary>
        /// Stores both values as given, with no range check; ReadingAppSetup passes -1 for any
        /// retry entry it did not find.
        /// </summary>
        public void Setup(float timeOut, int attempts)
        {
            _timeoutDuraton = timeOut;
            _maxAttempts = attempts;
            Debug.Log("Retry values setup.  _timeoutDuraton = " + _timeoutDuraton + ". _maxAttempts = " + _maxAttempts);
        }
    }
}
