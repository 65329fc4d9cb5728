/*
 * Registers the session service and both session events as single shared instances created
 * eagerly, so publishers and listeners use the same event objects.
 */
using CYDAVIK.MasteryUserSession.Events;
using CYDAVIK.MasteryUserSession.Interfaces;
using CYDAVIK.MasteryUserSession.Service;
using Zenject;

namespace CYDAVIK.MasteryUserSession.Installer
{
	public class MasteryUserSessionInstaller : Installer<MasteryUserSessionInstaller>
	{
		public override void InstallBindings()
		{
			// Services
			Container.Bind<IUserSessionService>().To<UserSessionService>().AsSingle().NonLazy();

			// Events
			Container.BindInterfacesAndSelfTo<UserSessionChangeEvent>().AsSingle().NonLazy();
			// This instance is the one handed to a UserSession when the service injects it.
			Container.BindInterfacesAndSelfTo<UserProfileChangeEvent>().AsSingle().NonLazy();
		}
	}
}
