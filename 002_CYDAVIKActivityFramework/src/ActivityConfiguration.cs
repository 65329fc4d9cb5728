/*
 * Declares an empty StateConfiguration subtype so the editor's Create Asset menu can make activity
 * configuration assets.
 */
using System;
using CYDAVIK.ApplicationFramework;
using Object = UnityEngine.Object;

namespace CYDAVIK.ActivityFramework {
    [UnityEngine.CreateAssetMenu(fileName = "Activity Configuration", menuName = "Application Framework/Configurations/Activity")]
    public class ActivityConfiguration: StateConfiguration{
    }
}
