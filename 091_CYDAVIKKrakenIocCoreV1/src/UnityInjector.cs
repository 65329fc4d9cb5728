using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.KrakenIoc.Core.V1
{
    /// <summary>
    /// An injector that, given a GameObject, injects every MonoBehaviour in its hierarchy.
    /// </summary>
    public class UnityInjector : Injector
    {
        public UnityInjector(IContainer container) : base(container)
        {
        }

        public override void Inject(object target)
        {
            if (target is GameObject gameObject)
            {
                foreach (var behaviour in gameObject.GetComponentsInChildren<MonoBehaviour>(true))
                {
                    base.Inject(behaviour);
                }
                return;
            }
            base.Inject(target);
        }
    }
}
