/*
 * Builds an animated texture controller and its view, rooted at a given GameObject, through the
 * MVC factory, then passes the setup data to Setup. The returned controller has not been started;
 * a caller still has to invoke Run.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Blurts
{
    public class AnimatedTextureFactory : IAnimatedTextureFactory
    {
        #region Fields and Properties

        [Inject] private IUnityMvcRequestFactory _unityMvcRequestFactory;
        [Inject] private IMvcFactory _mvcFactory;

        #endregion

        public IAnimatedTextureController Create(GameObject gameObject, AnimatedTextureSetupData setupData)
        {
            IMvcRequest request = _unityMvcRequestFactory.Create()
                .WithRootGameObject(gameObject);

            var controller = _mvcFactory.Create<IAnimatedTextureController, IAnimatedTextureView>(request);
            controller.Setup(setupData);
            return controller;
        }
    }
}
