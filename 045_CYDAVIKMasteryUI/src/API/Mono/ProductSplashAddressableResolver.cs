/*
 * Shows the splash sprite by setting the base resolver's asset key.
 */
namespace CYDAVIK.MasteryUI.API.Mono
{
    public class ProductSplashAddressableResolver : ProductSpriteAddressableResolver
    {
        protected override string AssetKey => "MasteryUIProduct_MasterySplash";
    }
}
