/*
 * Builds a walker's controller, model and view through the MVC factories, and gives a model
 * without a walk style a random one from the normal styles. The overloads that take a target also
 * set it and can start the walk at once.
 */
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.PathFinding
{
    public class WalkerFactory : IWalkerFactory
    {
        [Inject]
        private IUnityMvcRequestFactory _unityMvcRequestFactory;

        [Inject]
        private IMvcFactory _mvcFactory;

        [Inject]
        private IWalkerUpdateService _walkerUpdateService;

        private WalkStyle[] _normalStyles;
        
        /// <summary>
        /// This must run before Create receives a model with no style; TileSetupInfo.Init calls it.
        /// </summary>
        public void SetupNormalStyles(WalkStyle[] normalStyles)
        {
            _normalStyles = normalStyles;
        }

        public IWalkerController Create(GameObject owner, IWalkerModel model)
        {
            // Only a missing style is filled, and it is written into the caller's model.
            if (model.ActiveWalkStyle == null)
            {
                model.SetWalkStyle(_normalStyles.RandomElement());
            }

            var newWalkerBuilder = _unityMvcRequestFactory.Create().WithRootGameObject(owner).WithModel(model);
            var controller = _mvcFactory.Create<IWalkerController, IWalkerModel, IWalkerView>(newWalkerBuilder);

            return controller;
        }

        public IWalkerController Create(GameObject owner, Transform target, bool walkAtStart, IWalkerModel model)
        {
            var controller = Create(owner, model);
            // The target is copied once, so later moves of the transform are not followed. It is
            // set before Start because planning the first step reads TargetPosition.
            controller.TargetPosition = target.position;
            controller.TargetRotation = target.rotation;

            if (walkAtStart)
            {
                controller.Start();
            }

            return controller;
        }

        public IWalkerController Create(GameObject owner, Vector3 targetPosition, Quaternion targetRotation, bool walkAtStart, IWalkerModel model)
        {
            var controller = Create(owner, model);
            controller.TargetPosition = targetPosition;
            controller.TargetRotation = targetRotation;

            if (walkAtStart)
            {
                controller.Start();
            }

            return controller;
        }
    }
}
