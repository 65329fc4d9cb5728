using System;
using System.Collections.Generic;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.SpruceMVC.Unity.KrakenIoc.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// The app's clickable button made through its own factory on the SpruceMVC factory, with the
    /// container set up as the reading app context sets it up.
    /// </summary>
    [Collection("EngineLoop")]
    public class MvcFactoryTests : IDisposable
    {
        public MvcFactoryTests()
        {
            EngineLoop.Reset();
        }

        public void Dispose()
        {
            EngineLoop.Reset();
        }

        private static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform);
            return child;
        }

        [Fact]
        public void TheClickableFactoryBuildsTheViewOnItsRootHandsItModelAndViewAndReadiesTheViewFirst()
        {
            var container = new Container();
            container.Bootstrap<SpruceMvcUnityKrakenIocBootstrap>();
            container.Bind<IClickableController>().To<ClickableController>();
            container.Bind<IClickableView>().To<ClickableView>();
            container.Bind<IClickableFactory>().To<ClickableFactory>().AsSingleton();
            var factory = container.Resolve<IClickableFactory>();

            var root = new GameObject("Button");
            var normal = Child(root, "NormalState");
            var pressed = Child(root, "PressedState");
            var disabled = Child(root, "DisabledState");
            var model = new ClickableModel(ClickableModel.SetupData.DefaultData);

            var controller = factory.Create(root, model);

            // The view is a component added to the request's root, and the controller holds it.
            var view = root.GetComponent<ClickableView>();
            Assert.NotNull(view);
            Assert.Same(view, controller.View);
            Assert.Single(root.GetComponents<ClickableView>());
            // [InjectReference] filled from the root, model handed to both.
            Assert.Same(root.transform, view.Transform);
            Assert.Same(root.transform, controller.Transform);
            Assert.Same(model, view.Model);
            Assert.Same(model, controller.Model);
            // The view's OnReady ran with its references and model: input component added, normal look only.
            var mono = root.GetComponent<ClickableMono>();
            Assert.NotNull(mono);
            Assert.True(normal.activeSelf);
            Assert.False(pressed.activeSelf);
            Assert.False(disabled.activeSelf);

            // The controller readied after the view: its hooks on the view's events survive, so a press
            // on the object reaches the controller's listeners.
            var heard = new List<ClickableEventArgs.EventType>();
            controller.ButtonDown += (sender, args) => heard.Add(args.ClickType);
            controller.ButtonClicked += (sender, args) => heard.Add(args.ClickType);
            mono.OnPointerDown(new PointerEventData(null));
            Assert.True(pressed.activeSelf);
            Assert.False(normal.activeSelf);
            mono.OnPointerClick(new PointerEventData(null));
            Assert.Equal(new[] { ClickableEventArgs.EventType.Down, ClickableEventArgs.EventType.Click }, heard);
            Assert.False(pressed.activeSelf);

            // A view already on the root is found, not added again.
            var other = new GameObject("Other");
            var existing = other.AddComponent<ClickableView>();
            var second = factory.CreateDefault(other);
            Assert.Same(existing, second.View);
            Assert.Single(other.GetComponents<ClickableView>());
            Assert.NotSame(controller, second);
        }
    }
}
