/*
 * Registers services and facade types with an IoC container in two ordered steps: it binds the
 * facade service and the text-setting service as singletons, then resolves those services to
 * register facade providers for game objects, transforms, UI controls and text. SetupBindings must
 * run the steps in this order, because RegisterFacadeTypes resolves the interfaces that
 * BindServices binds. Each group of registrations is a protected virtual method, so a subclass can
 * replace or extend one group and keep the rest.
 */
using CYDAVIK.FacadeService.Unity.V1.Core;
using CYDAVIK.FacadeService.Unity.V1.Core.UI;
using CYDAVIK.FacadeService.Unity.V1.Core.UI.Text;
using CYDAVIK.FacadeService.Unity.V1.Interfaces;
using CYDAVIK.FacadeService.Unity.V1.Interfaces.UI;
using CYDAVIK.FacadeService.Unity.V1.Interfaces.UI.Text;
using CYDAVIK.FacadeService.V1.Core;
using CYDAVIK.FacadeService.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.FacadeServices
{
    public class FacadeServiceBootstrap : IBootstrap
    {
        public void SetupBindings(IContainer container)
        {
            // Must run before RegisterFacadeTypes, whose Resolve calls depend on these bindings.
            BindServices(container);
            RegisterFacadeTypes(container);
        }

        protected virtual void BindServices(IContainer container)
        {
            // Bound as a singleton, so the instance resolved in RegisterFacadeTypes is the one
            // other consumers of IFacadeService receive, and the providers registered on it reach
            // them.
            container.Bind<IFacadeService>().To<CYDAVIK.FacadeService.V1.Core.FacadeService>().AsSingleton();
            container.Bind<ITextSettingService>().To<TextSettingService>().AsSingleton();
        }

        protected virtual void RegisterFacadeTypes(IContainer container)
        {
            IFacadeService facadeService = container.Resolve<IFacadeService>();
            ITextSettingService textSettingService = container.Resolve<ITextSettingService>();

            RegisterUnityEngineTypes(facadeService);
            RegisterUnityEngineUITypes(facadeService);
            RegisterTextTypes(facadeService,textSettingService);
        }

        protected virtual void RegisterUnityEngineTypes(IFacadeService facadeService)
        {
            facadeService.Register<GameObjectFacadeProvider, IGameObject>();
            facadeService.Register<TransformFacadeProvider, ITransform>();
        }

        protected virtual void RegisterUnityEngineUITypes(IFacadeService facadeService)
        {
            facadeService.Register<InputFieldFacadeProvider, IInputField>();
            facadeService.Register<ButtonFacadeProvider, IButton>();
            facadeService.Register<ToggleFacadeProvider, IToggle>();
        }

        
        protected virtual void RegisterTextTypes(IFacadeService facadeService, ITextSettingService textSettingService)
        {
            facadeService.Register<TextFacadeProvider, IText>();
            // Each setting pairs its interface with an implementation and targets
            // UnityEngine.UI.Text as the component type.
            textSettingService.BindSetting<ITextBoldSetting, TextBoldSetting, UnityEngine.UI.Text>();
            textSettingService.BindSetting<ITextItalicSetting, TextItalicSetting, UnityEngine.UI.Text>();
            textSettingService.BindSetting<ITextFontSizeSetting, TextFontSizeSetting, UnityEngine.UI.Text>();
        }
        
    }
}
