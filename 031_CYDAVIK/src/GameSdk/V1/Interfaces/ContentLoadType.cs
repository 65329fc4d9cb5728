/*
 * Where a content item loads from; IContentItemPayload.GetLoadType returns this value.
 */
namespace CYDAVIK.GameSdk.V1.Interfaces
{
    public enum ContentLoadType
    {
        Resources,
        AssetBundle
    }
}
