using Cysharp.Threading.Tasks;

namespace CYDAVIK.TemplatesBookPlayer.PageFeatures
{
    /// <summary>
    /// Page feature slot for a page's video; it holds no behaviour of its own.
    /// </summary>
    public class Video : PageFeature
    {
        public override UniTask Initialize() => UniTask.CompletedTask;
    }
}
