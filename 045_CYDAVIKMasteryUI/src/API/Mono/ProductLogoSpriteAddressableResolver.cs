/*
 * Shows the logo sprite by setting the base resolver's asset key.
 */
namespace CYDAVIK.MasteryUI.API.Mono
{
    public class ProductLogoSpriteAddressableResolver : ProductSpriteAddressableResolver
    {
        protected override string AssetKey => "MasteryUIProduct_MasteryLogo";
    }
}
