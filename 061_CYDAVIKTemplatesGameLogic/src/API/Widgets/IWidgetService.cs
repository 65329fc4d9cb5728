using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CYDAVIK.TemplatesGameLogic.API.Widgets
{
    /// <summary>
    /// Makes the widgets of the current round.
    /// </summary>
    public interface IWidgetService
    {
        UniTask<IWidgetController> CreateWidgetForLayoutType(string layoutType, Transform parent);
    }
}
