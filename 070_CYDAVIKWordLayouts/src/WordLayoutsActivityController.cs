/*
 * Turns off multi-touch input while the activity runs and restores the app's earlier setting when
 * it ends; every other lifecycle hook completes at once with no work.
 */
using UnityEngine;

using CYDAVIK.TemplatesGameLogic.API.ActivityTemplates;
using Cysharp.Threading.Tasks;

namespace CYDAVIK.WordLayouts
{
    public class WordLayoutsActivityController : ActivityController<EmptyActivityControllerData>
    {
        /// <summary>
        /// Holds Input.multiTouchEnabled as it was when StartActivity ran, so EndActivity can write
        /// it back.
        /// </summary>
        private bool _appMultiTouchSetting;
        protected override UniTask OnInit()
        {
            // Do nothing
            return UniTask.CompletedTask;
        }

        protected override UniTask StartActivity()
        {
            _appMultiTouchSetting = Input.multiTouchEnabled;
            Input.multiTouchEnabled = false;

            return UniTask.CompletedTask;
        }

        protected override UniTask StartFirstRound()
        {
            return UniTask.CompletedTask;
        }

        protected override UniTask EndLastRound()
        {
            return UniTask.CompletedTask;
        }

        protected override UniTask EndActivity()
        {
            Input.multiTouchEnabled = _appMultiTouchSetting;
            return UniTask.CompletedTask;
        }
    }
}
