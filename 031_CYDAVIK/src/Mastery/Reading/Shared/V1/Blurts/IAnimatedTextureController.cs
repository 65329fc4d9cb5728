/*
 * Animated texture controller: call Setup with setup data, then Run, then Dispose.
 */
using CYDAVIK.SpruceMVC.Interfaces;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Blurts
{
    public interface IAnimatedTextureController : IController<IAnimatedTextureView>
    {
        void Setup(AnimatedTextureSetupData setupData);
        void Run();
        void Dispose();
    }
}
