using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;

namespace CYDAVIK.Mastery.Reading.TrackTracer.GameData
{
    /// <summary>
    /// Texture animation settings for the blurt brushes; without them the blurts are not animated.
    /// </summary>
    internal class BlurtAnimatedTextureDataPayload
    {
        public AnimatedTextureSetupData AnimatedTextureSetupData { get; set; }
    }
}
