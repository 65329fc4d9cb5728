/*
 * Builds clickable controller, model and view triples through the injected MVC factories, rooted
 * at a given GameObject.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Ui.Clickables
{
    public class ClickableFactory : IClickableFactory
    {
        [Inject]
        private IUnityMvcRequestFactory _unityMvcRequestFactory;

        [Inject]
        private IMvcFactory _mvcFactory;

        /// <summary>
        /// Uses the shared default setup, so the children found at the paths NormalState,
        /// PressedState and DisabledState become the state visuals.
        /// </summary>
        public IClickableController CreateDefault(GameObject gameObject)
        {
            var clickableModel = new ClickableModel(ClickableModel.SetupData.DefaultData);
            return Create(gameObject, clickableModel);
        }

        /// <summary>
        /// The request carries both the root object and the model to the MVC factory, which returns
        /// the controller.
        /// </summary>
        public IClickableController Create(GameObject gameObject, IClickableModel clickableModel)
        {
            var request = _unityMvcRequestFactory.Create().WithRootGameObject(gameObject).WithModel(clickableModel);
            return _mvcFactory.Create<IClickableController, IClickableModel, IClickableView>(request);
        }
    }
}
