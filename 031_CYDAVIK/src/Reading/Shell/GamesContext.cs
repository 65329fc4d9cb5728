/*
 * Binds GamesSetup as the singleton IAppSetup, and on start resolves it and runs its Setup before
 * the base start logic.
 */
namespace CYDAVIK.Reading.Shell
{
    using Mastery.Reading.App;

    public class GamesContext : ReadingAppContext
    {
        protected override void OnStart()
        {
            AppSetup = Container.Resolve<IAppSetup>();
            AppSetup.Setup();
            base.OnStart();
        }

        protected override void BindAppSetup()
        {
            Container.Bind<IAppSetup>().To<GamesSetup>().AsSingleton();
        }
    }
}
