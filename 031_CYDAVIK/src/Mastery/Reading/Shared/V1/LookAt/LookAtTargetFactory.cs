/*
 * Builds look-at MVC sets on a given GameObject through the MVC request factory. It uses either an
 * explicit model or the default model stored by Setup, which CharacterSetupInfo.Init supplies.
 * Every created controller starts disabled and is handed to the look-at service.
 */
namespace CYDAVIK.Mastery.Reading.Shared.V1.LookAt
{
    using UnityEngine;
    using KrakenIoc.Core.V1;
    using SpruceMVC.Interfaces;
    using SpruceMVC.Unity.Interfaces;

    public class LookAtTargetFactory : ILookAtTargetFactory
    {
        [Inject]
        private IUnityMvcRequestFactory _unityMvcRequestFactory;
        [Inject]
        private IMvcFactory _mvcFactory;
        [Inject]
        private ILookAtService _lookAtService;

        private ILookAtTargetModel _defaultLookAtModel;

        public void Setup(ILookAtTargetModel defaultModel)
        {
            _defaultLookAtModel = defaultModel;
        }

        public ILookAtTargetController Create(GameObject owner)
        {
            // The default model is null until Setup has been called.
            return Create(owner, _defaultLookAtModel);
        }

        public ILookAtTargetController Create(GameObject owner, ILookAtTargetModel model)
        {
            var requestOwner = owner;
            var request = _unityMvcRequestFactory.Create().WithRootGameObject(requestOwner).WithModel(model);

            // create the look at target
            var lookAtMvcSet = _mvcFactory.Create<ILookAtTargetController, ILookAtTargetModel, ILookAtTargetView>(request);
            lookAtMvcSet.Source = owner;
            // Starting disabled means the service skips the controller until something enables it;
            // the AddViewer below ignores it if the view has no target yet.
            lookAtMvcSet.IsEnabled = false;
            _lookAtService.AddViewer(lookAtMvcSet);

            return lookAtMvcSet;
        }
    }
}
