/*
 * Exercises the KrakenIoc Container. Singletons are made once per container and plain bindings
 * once per resolve, categories keep a second binding of one interface apart, and a child container
 * resolves its parent's bindings. The container injects through the constructor, private fields
 * (one inherited from a base class), a public property and a private method, and a missing binding
 * throws with the type's full name.
 */
using System;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using Xunit;

namespace CYDAVIK.Tests
{
    public class KrakenIocTests
    {
        public interface IService
        {
        }

        public class Service : IService
        {
        }

        public class OtherService : IService
        {
        }

        public class BaseConsumer
        {
            /// <summary>
            /// A private field declared on the base class; resolving Consumer must still fill it
            /// with the default IService binding.
            /// </summary>
            [Inject] private IService _baseService;

            public IService BaseService => _baseService;
        }

        public class Consumer : BaseConsumer
        {
            /// <summary>
            /// The container passes itself in for an IContainer constructor parameter, as the test
            /// checks with Assert.Same.
            /// </summary>
            public Consumer(IContainer container)
            {
                FromConstructor = container;
            }

            public IContainer FromConstructor { get; }

            /// <summary>
            /// The category picks the OtherService binding instead of the default one.
            /// </summary>
            [Inject("Other")] private IService _otherService;

            [Inject] public IInjector Injector { get; private set; }

            public IService OtherService => _otherService;
            public IService FromMethod { get; private set; }

            /// <summary>
            /// A private method marked [Inject] is called with the default IService binding.
            /// </summary>
            [Inject]
            private void Setup(IService service)
            {
                FromMethod = service;
            }
        }

        [Fact]
        public void SingletonIsCreatedOncePerContainerAndTransientPerResolve()
        {
            var container = new Container();
            container.Bind<IService>().To<Service>().AsSingleton();
            // Bound to itself without AsSingleton, so each resolve builds a new Service.
            container.Bind<Service>();

            Assert.Same(container.Resolve<IService>(), container.Resolve<IService>());
            Assert.NotSame(container.Resolve<Service>(), container.Resolve<Service>());

            var other = new Container();
            other.Bind<IService>().To<Service>().AsSingleton();
            // Each container keeps its own singleton, so two containers with the same binding give
            // different instances.
            Assert.NotSame(container.Resolve<IService>(), other.Resolve<IService>());
        }

        [Fact]
        public void CategoriesKeepSeparateBindings()
        {
            var container = new Container();
            container.Bind<IService>().To<Service>().AsSingleton();
            container.Bind<IService>().To<OtherService>().WithCategory("Other").AsSingleton();

            Assert.IsType<Service>(container.Resolve<IService>());
            Assert.IsType<OtherService>(container.ResolveWithCategory<IService>("Other"));
            Assert.True(container.HasBindingForCategory<IService>("Other"));
            // No binding exists under "Tile", so the lookup reports false rather than throwing.
            Assert.False(container.HasBindingForCategory<IService>("Tile"));
        }

        [Fact]
        public void ChildContainerResolvesParentBindings()
        {
            var parent = new Container();
            parent.Bind<IService>().To<Service>().AsSingleton();
            var child = new Container();
            // The child has no bindings of its own, so it resolves the parent's singleton and gets
            // the very same instance.
            child.Inherit(parent);

            Assert.True(child.HasBinding<IService>());
            Assert.Same(parent.Resolve<IService>(), child.Resolve<IService>());
        }

        [Fact]
        public void ConstructorAndMembersAreInjectedIncludingPrivateInheritedAndCategorized()
        {
            var container = new Container();
            var service = new Service();
            // Binding an instance makes every default resolve of IService return that object; the
            // test checks this for both the inherited field and the method parameter.
            container.Bind<IService>(service);
            container.Bind<IService>().To<OtherService>().WithCategory("Other");
            container.Bind<Consumer>();

            var consumer = container.Resolve<Consumer>();

            Assert.Same(container, consumer.FromConstructor);
            Assert.Same(container.Injector, consumer.Injector);
            Assert.Same(service, consumer.BaseService);
            Assert.Same(service, consumer.FromMethod);
            Assert.IsType<OtherService>(consumer.OtherService);
        }

        [Fact]
        public void MissingBindingThrowsNamingTheType()
        {
            // ThrowsAny accepts any exception type; the test checks only that the message contains
            // IService's full name.
            var exception = Assert.ThrowsAny<Exception>(() => new Container().Resolve<IService>());
            Assert.Contains(typeof(IService).FullName, exception.Message);
        }
    }
}
