/*
 * Relays Unity application messages to optional Action callbacks. It reports launch on Start,
 * pause and resume, and quit, and it reports focus loss and regain as background start and end.
 * AnalyticsClient adds it to its persistent helper object and exposes it so callers can assign
 * handlers.
 */
using System;
using UnityEngine;

namespace CYDAVIK.Core.Analytics.Client.Unity
{
    public class LifecycleHelper : MonoBehaviour
    {
        public Action OnPause;
        public Action OnResume;
        
        public Action OnBackgroundStart;
        public Action OnBackgroundEnd;

        public Action OnAppLaunch;
        public Action OnAppClose;

        /// <summary>
        /// Unity calls Start before the component's first frame, not inside AddComponent, so
        /// handlers assigned right after the client is built still receive OnAppLaunch.
        /// </summary>
        private void Start()
        {
            OnAppLaunch?.Invoke();
        }

        void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                OnPause?.Invoke();
            }
            else
            {
                OnResume?.Invoke();
            }
        }
        
        void OnApplicationFocus( bool hasFocus )
        {
            if (hasFocus)
            {
                OnBackgroundEnd?.Invoke();
            }
            else
            {
                OnBackgroundStart?.Invoke();
            }
        }
        
        void OnApplicationQuit()
        {
            OnAppClose?.Invoke();
        }

        /// <summary>
        /// Clearing the delegates drops references to subscribers once the object is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            OnPause = null;
            OnResume = null;
            OnBackgroundStart = null;
            OnBackgroundEnd = null;
            OnAppLaunch = null;
            OnAppClose = null;
        }
    }
}
