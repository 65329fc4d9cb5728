/*
 * Starts the SRDebug debug panel and registers the supplied activity debug options with it when
 * the object is constructed.
 */
using AppSpecific.Runtime.Debug.Activity;


namespace AppSpecific.Runtime.Debug.Setup
{
    public class DebugMenuSetup
    {
        private ActivityDebugOptions _activityDebugOptions;

        public DebugMenuSetup (ActivityDebugOptions activityDebugOptions)
        {
            // Init runs before SetupOptions, which reads SRDebug.Instance.
            SRDebug.Init();

            _activityDebugOptions = activityDebugOptions;

            SetupOptions();
        }


        private void SetupOptions()
        {
            SRDebug.Instance.AddOptionContainer(_activityDebugOptions);
        }
    }
}
