/*
 * Base for widget MonoBehaviours built from JSON. Init stores the raw token, deserializes it into
 * the typed Data, then awaits the subclass's OnInit. Deinit awaits OnDeinit, which does nothing
 * unless overridden.
 */
using CYDAVIK.TemplatesGameLogic.API.Events;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Zenject;

namespace CYDAVIK.TemplatesGameLogic.API.Widgets
{
    public abstract class WidgetController<TWidgetDataType> : MonoBehaviour, IWidgetController
    {
        #region Members

        [Inject]
        protected readonly DiContainer Container;

        #endregion //Members

        #region Properties

        public GameObject GameObject => gameObject;

        protected TWidgetDataType Data { get; private set; }

        protected JToken RawData { get; private set; }

        #endregion //Properties

        #region Methods

        public async UniTask Init(JToken widgetData)
        {
            RawData = widgetData;

            // A failed deserialization is only logged, so OnInit still runs with Data unchanged,
            // which is the default value on the first Init.
            try
            {
                Data = widgetData.ToObject<TWidgetDataType>();
            }
            catch (System.Exception e)
            {
                Debug.LogErrorFormat("<color=white>Deserialization of WidgetData string failed. Exception was</color> {0}", e.Message);
            }

            await OnInit();
        }

        public async UniTask Deinit()
        {
            await OnDeinit();
        }

        protected abstract UniTask OnInit();

        protected virtual UniTask OnDeinit()
        {
            return UniTask.CompletedTask;
        }

        /// <summary>
        /// By default every event name is ignored; subclasses override this to react.
        /// </summary>
        public virtual UniTask TriggerEvent(string eventName)
        {
            return UniTask.CompletedTask;
        }
        #endregion Methods
    }
} //namespace CYDAVIK.TemplatesGameLogic.API.Widgets
