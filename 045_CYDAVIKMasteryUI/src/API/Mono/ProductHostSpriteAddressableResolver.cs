/*
 * Shows the host sprite by setting the base resolver's asset key.
 */
namespace CYDAVIK.MasteryUI.API.Mono
{
    public class ProductHostSpriteAddressableResolver : ProductSpriteAddressableResolver
    {
        protected override string AssetKey => "MasteryUIProduct_MasteryHost";
    }
}
