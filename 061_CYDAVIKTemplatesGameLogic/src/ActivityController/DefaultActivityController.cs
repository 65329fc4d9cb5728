/*
 * Activity controller with empty data whose init, start, first-round, last-round and end steps all
 * complete immediately and do nothing.
 */
using CYDAVIK.TemplatesGameLogic.API.ActivityTemplates;
using Cysharp.Threading.Tasks;

namespace CYDAVIK.TemplatesGameLogic.ActivityController
{
    /// <summary>
    /// Sealed, so these no-op steps cannot be overridden; different behaviour needs its own
    /// ActivityController subclass.
    /// </summary>
    public sealed class DefaultActivityController : ActivityController<EmptyActivityControllerData>
    {
        protected override UniTask OnInit()
        {
            return UniTask.CompletedTask;
        }

        protected override UniTask StartActivity()
        {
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
            return UniTask.CompletedTask;
        }
    }
} //namespace CYDAVIK.TemplatesGameLogic.ActivityController
