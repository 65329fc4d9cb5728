using Cysharp.Threading.Tasks;

namespace CYDAVIK.TemplatesBookPlayer.PageFeatures
{
    /// <summary>
    /// Page feature slot for a page's audio player; it holds no behaviour of its own.
    /// </summary>
    public class AudioPlayer : PageFeature
    {
        public override UniTask Initialize() => UniTask.CompletedTask;
    }
}
