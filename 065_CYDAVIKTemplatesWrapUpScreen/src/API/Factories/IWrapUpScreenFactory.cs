/*
 * Contract for asynchronously producing a ready wrap-up screen manager.
 */
using Cysharp.Threading.Tasks;

namespace CYDAVIK.TemplatesWrapUpScreen.API.Factories
{
    public interface IWrapUpScreenFactory
    {
        UniTask<WrapUpScreenManager> Create();
    }
}
