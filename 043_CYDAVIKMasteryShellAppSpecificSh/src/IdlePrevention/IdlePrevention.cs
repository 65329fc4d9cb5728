using UnityEngine;

namespace CYDAVIK.MasteryShell.AppSpecific.Shell.Runtime.IdlePrevention
{
    /// <summary>
    /// Prevents the device from going to sleep / shutting off mid-program run. If left off, devices may shut off during use.
    /// </summary>
    public class IdlePrevention : MonoBehaviour
    {
        // Awake is called when the script instance is being loaded 
        void Awake()
        {
            // Stops the screen from timing out while the app is running, so the device does not
            // sleep mid-session.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }
    }
}
