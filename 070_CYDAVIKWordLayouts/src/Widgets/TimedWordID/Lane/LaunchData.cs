/*
 * Carries per-launch speed and scale values; LaneView reads only LaneSpeed.
 */
namespace CYDAVIK.WordLayouts.Widgets.TimedWordID.Lane
{
    public struct LaunchData
    {
        public float LaunchSpeed { get; set; }
        public float BeforeLaunchingScale { get; set; }
        public float LaneSpeed { get; set; }
    }
}
