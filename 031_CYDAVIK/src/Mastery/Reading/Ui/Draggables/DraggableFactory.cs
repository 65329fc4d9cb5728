/*
 * Builds a draggable controller bound to a GameObject through the MVC factory. The model is either
 * made from the default setup data or supplied by the caller. Both injected factories must be
 * filled in before either method is called.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Ui.Draggables
{
    public class DraggableFactory : IDraggableFactory
    {
        [Inject]
        private IUnityMvcRequestFactory _unityMvcRequestFactory;
        [Inject]
        private IMvcFactory _mvcFactory;

        public IDraggableController CreateDefault(GameObject gameObject)
        {
            var draggableModel = new DraggableModel(DraggableModel.SetupData.DefaultData);
            return Create(gameObject, draggableModel);
        }
        public IDraggableController Create(GameObject gameObject, IDraggableModel draggableModel)
        {
            var request = _unityMvcRequestFactory.Create().WithRootGameObject(gameObject);
            // The request is cast to the base request interface so that WithModel can attach the
            // model.
            var unityRequest = (IMvcRequest)request;
            var mvcRequest = unityRequest.WithModel(draggableModel);

            var controller = _mvcFactory.Create<IDraggableController, IDraggableModel, IDraggableView>(mvcRequest);
           
            return controller;
        }
    }
}
