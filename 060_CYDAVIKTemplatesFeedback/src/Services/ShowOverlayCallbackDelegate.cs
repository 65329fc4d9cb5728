using Cysharp.Threading.Tasks;

namespace CYDAVIK.TemplatesFeedback.Services
{
    /// <summary>
    /// Callback delegate to show the given overlay once the host animation is triggered in play mode.
    /// </summary>
    public delegate UniTask ShowOverlayCallbackDelegate(string param);
}
