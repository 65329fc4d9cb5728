using Cysharp.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace CYDAVIK.TemplatesGameLogic.API.Widgets
{
    /// <summary>
    /// A widget made by the WidgetService from a round's widget data.
    /// </summary>
    public interface IWidgetController
    {
        GameObject GameObject { get; }
        UniTask Init(JToken widgetData);
        UniTask Deinit();
        UniTask TriggerEvent(string eventName);
    }
}
