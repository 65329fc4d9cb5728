using Cysharp.Threading.Tasks;

namespace CYDAVIK.TemplatesGameLogic.API.GameHierarchy
{
    /// <summary>
    /// Sits on the root of the game hierarchy prefab and registers its shared views.
    /// </summary>
    public interface IGameHierarchyInitializer
    {
        UniTask Initialize();
    }
}
