using Cysharp.Threading.Tasks;

namespace CYDAVIK.TemplatesBookPlayer.PageFeatures
{
    /// <summary>
    /// Page feature slot for a highlighted image; it holds no behaviour of its own.
    /// </summary>
    public class ImageHighlight : PageFeature
    {
        public override UniTask Initialize() => UniTask.CompletedTask;
    }
}
