// Stand-in for Zenject's fluent binders (Bind<T>().To<U>().FromInstance(x).AsSingle().WithArguments(a).NonLazy()): each step fills one BindInfo.
using System;
using System.Collections.Generic;

namespace Zenject
{
    /// <summary>What one Bind statement registered.</summary>
    internal sealed class BindInfo
    {
        internal readonly List<Type> Contracts = new List<Type>();
        internal Type Concrete; // null: each contract is built as itself
        internal bool HasInstance;
        internal object Instance;
        internal bool Single;
        internal bool NonLazy;
        internal readonly List<KeyValuePair<Type, object>> Arguments = new List<KeyValuePair<Type, object>>();
        internal readonly Dictionary<Type, object> Singles = new Dictionary<Type, object>();
    }

    public class IfNotBoundBinder
    {
        internal BindInfo Info;
        internal DiContainer BindContainer;

        internal T Next<T>() where T : IfNotBoundBinder, new()
        {
            return new T { Info = Info, BindContainer = BindContainer };
        }
    }

    public class NonLazyBinder : IfNotBoundBinder
    {
        public IfNotBoundBinder NonLazy()
        {
            Info.NonLazy = true;
            BindContainer.OnNonLazy(Info);
            return Next<IfNotBoundBinder>();
        }
    }

    public class InstantiateCallbackConditionCopyNonLazyBinder : NonLazyBinder
    {
    }

    public class ArgConditionCopyNonLazyBinder : InstantiateCallbackConditionCopyNonLazyBinder
    {
        public InstantiateCallbackConditionCopyNonLazyBinder WithArguments<TParam1>(TParam1 param1)
        {
            Info.Arguments.Add(new KeyValuePair<Type, object>(typeof(TParam1), param1));
            return Next<InstantiateCallbackConditionCopyNonLazyBinder>();
        }
    }

    public class ConcreteIdArgConditionCopyNonLazyBinder : ArgConditionCopyNonLazyBinder
    {
    }

    public class ScopeConcreteIdArgConditionCopyNonLazyBinder : ConcreteIdArgConditionCopyNonLazyBinder
    {
        /// <summary>
        /// Only AsSingle is offered in this stub; Zenject's scope binder also has AsCached and
        /// AsTransient.
        /// </summary>
        public ConcreteIdArgConditionCopyNonLazyBinder AsSingle()
        {
            Info.Single = true;
            return Next<ConcreteIdArgConditionCopyNonLazyBinder>();
        }
    }

    /// <summary>
    /// This is empty in this stub; Zenject's binder of this name also offers WithId to give the
    /// binding an identifier.
    /// </summary>
    public class IdScopeConcreteIdArgConditionCopyNonLazyBinder : ScopeConcreteIdArgConditionCopyNonLazyBinder
    {
    }

    /// <summary>
    /// This is empty in this stub; Zenject's FromBinder carries further sources such as FromNew and
    /// FromMethod.
    /// </summary>
    public class FromBinder : ScopeConcreteIdArgConditionCopyNonLazyBinder
    {
    }

    public class FromBinderGeneric<TContract> : FromBinder
    {
        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromInstance(TContract instance)
        {
            Info.HasInstance = true;
            Info.Instance = instance;
            BindContainer.QueueForInjectWhileInstalling(instance);
            return Next<ScopeConcreteIdArgConditionCopyNonLazyBinder>();
        }
    }

    public class ConcreteBinderGeneric<TContract> : FromBinderGeneric<TContract>
    {
        public FromBinderGeneric<TConcrete> To<TConcrete>() where TConcrete : TContract
        {
            Info.Concrete = typeof(TConcrete);
            return Next<FromBinderGeneric<TConcrete>>();
        }
    }

    public class ConcreteIdBinderGeneric<TContract> : ConcreteBinderGeneric<TContract>
    {
    }

    public class FromBinderNonGeneric : FromBinder
    {
    }

    public class ConcreteBinderNonGeneric : FromBinderNonGeneric
    {
        public FromBinderNonGeneric To<TConcrete>()
        {
            Info.Concrete = typeof(TConcrete);
            return Next<FromBinderNonGeneric>();
        }
    }

    public class ConcreteIdBinderNonGeneric : ConcreteBinderNonGeneric
    {
    }
}
