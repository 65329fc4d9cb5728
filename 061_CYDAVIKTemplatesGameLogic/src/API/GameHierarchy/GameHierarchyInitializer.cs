using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.TemplatesCommon.API.Services;
using CYDAVIK.TemplatesGameLogic.API.RoundTracker;
using CYDAVIK.TemplatesGameLogic.Views.Template.RoundTracker;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace CYDAVIK.TemplatesGameLogic.API.GameHierarchy
{
    /// <summary>
    /// On the root of the game hierarchy prefab: hands its submit and global replay buttons to the
    /// IBaseTemplateObjectsProvider (the rounds read them there) and its round tracker view to the
    /// RoundTrackerService, and registers its camera handlers (the layers the rounds and widgets are put on).
    /// </summary>
    public class GameHierarchyInitializer : MonoBehaviour, IGameHierarchyInitializer
    {
        [SerializeField] private GameObject _submitButton;
        [SerializeField] private GameObject _globalReplayButton;
        [SerializeField] private RoundTrackerView _roundTrackerView;

        private IBaseTemplateObjectsProvider _baseTemplateObjectsProvider;
        private RoundTrackerService _roundTrackerService;
        private ITemplateCameraUtilitiesProvider _cameraUtilitiesProvider;

        [Inject]
        private void InjectDependencies(IBaseTemplateObjectsProvider baseTemplateObjectsProvider, RoundTrackerService roundTrackerService,
            ITemplateCameraUtilitiesProvider cameraUtilitiesProvider)
        {
            _baseTemplateObjectsProvider = baseTemplateObjectsProvider;
            _roundTrackerService = roundTrackerService;
            _cameraUtilitiesProvider = cameraUtilitiesProvider;
        }

        public UniTask Initialize()
        {
            _baseTemplateObjectsProvider.InitializeSubmitButton(_submitButton);
            _baseTemplateObjectsProvider.InitializeGlobalReplayButton(_globalReplayButton);
            _roundTrackerService.Initialize(_roundTrackerView);
            _cameraUtilitiesProvider.RegisterCameraUtilities(GetComponentInChildren<ITemplateCameraHandlerContainer>());

            return UniTask.CompletedTask;
        }
    }
}
