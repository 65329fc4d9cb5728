/*
 * Binds the provider interface to one shared TemplateCameraUtilitiesProvider, created eagerly by
 * NonLazy rather than on first injection.
 */
using CYDAVIK.CameraUtilities.API.Interfaces;
using Zenject;

namespace CYDAVIK.CameraUtilities.API.Installers
{
	public class TemplateCameraUtilitiesInstaller : Installer<TemplateCameraUtilitiesInstaller>
	{
		public override void InstallBindings()
		{
			Container.Bind<ITemplateCameraUtilitiesProvider>()
				.To<TemplateCameraUtilitiesProvider>()
				.AsSingle()
				.NonLazy();
		}
	}
}
