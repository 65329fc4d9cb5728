// Stand-in for UnityEngine.ScaleMode (how a texture is fitted into a rectangle).
namespace UnityEngine
{
    public enum ScaleMode
    {
        StretchToFill,
        ScaleAndCrop,
        ScaleToFit
    }
}
