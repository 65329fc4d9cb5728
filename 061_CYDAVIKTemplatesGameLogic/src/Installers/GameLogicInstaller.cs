/*
 * Registers the game-logic bindings with a Zenject container. It binds two event singletons and
 * installs the camera, animated character, common, character, runtime data, feedback,
 * drag-and-drop, collider input and input-block installers. It also binds singletons for the base
 * template objects provider, the round tracker and GameObjectFactory.
 */
using CYDAVIK.ActivityFramework;
using CYDAVIK.Mastery.DragAndDrop.Code.Installers;
using CYDAVIK.Mastery.ManipulativeInputColliderEventSystem.Installers;
using CYDAVIK.TemplatesCharacters.API.Installers;
using CYDAVIK.TemplatesCommon.API.Installers;
using CYDAVIK.TemplatesCommon.API.Services;
using CYDAVIK.TemplatesCommon.Services;
using CYDAVIK.CameraUtilities.API.Installers;
using CYDAVIK.AnimatedCharacters.Installers;
using CYDAVIK.TemplatesFeedback.API.Installers;
using CYDAVIK.TemplatesGameLogic.API.RoundTracker;
using CYDAVIK.TemplatesGameLogic.Internal.Events;
using CYDAVIK.TemplatesRuntimeData.API.Installers;
using Zenject;
using CYDAVIK.TemplatesGameLogic.Inactivity;
using CYDAVIK.TemplatesGameLogic.Interfaces;
using CYDAVIK.AddressableLoadingFramework.Factories;
using CYDAVIK.TemplatesGameLogic.Factories;

namespace CYDAVIK.TemplatesGameLogic.Installers
{
    /// <summary>
    /// Instantiates dependencies and services for Zenject dependency injection.
    /// </summary>
    public class GameLogicInstaller : Installer<GameLogicInstaller>
    {
        public override void InstallBindings()
        {
            // BindInterfacesAndSelfTo lets consumers resolve the events by their concrete type or
            // by any interface they implement. NonLazy builds them when the container initializes
            // instead of on first request.
            Container.BindInterfacesAndSelfTo<ActivityEvents>().AsSingle().NonLazy();
            
            Container.BindInterfacesAndSelfTo<BeginTransitionOutEvent>().AsSingle().NonLazy();
            
            // Camera Utilities Services
            Container.Install<TemplateCameraUtilitiesInstaller>();

            // Animated Character Services
            Container.Install<AnimatedCharactersInstaller>();

            // Templates Common Services
            Container.Install<TemplatesCommonServicesInstaller>();

            // Templates Characters Services
            Container.Install<TemplateCharactersServicesInstaller>();

            // Templates RuntimeData Services
            Container.Install<TemplatesRuntimeDataServicesInstaller>();

            // Templates Feedback Services
            Container.Install<TemplateFeedbackServicesInstaller>();
            
            Container.Install<DragAndDropInstaller>();
            
            Container.Install<ManipulativeInputColliderEventSystemInstaller>();

            // This is bound by its interface only, so it resolves as IBaseTemplateObjectsProvider
            // and not as BaseTemplateObjectsProvider.
            Container.Bind<IBaseTemplateObjectsProvider>().To<BaseTemplateObjectsProvider>().AsSingle().NonLazy();

            // RoundTrackerService resolves only by its concrete type.
            Container.Bind<RoundTrackerService>().AsSingle().NonLazy();
            
            // The two prefab factories receive GameObjectFactory through injection, so this
            // binding must be present in their container.
            Container.Bind<GameObjectFactory>().AsSingle().NonLazy();
            
            Container.Install<InputBlockEventsInstaller>();
        }
    }
}
