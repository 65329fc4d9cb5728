/*
 * Reading game bootstrap for the teaching video game that keeps the base bindings and adds one
 * VideoPlayer, bound to itself as a singleton.
 */
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Bootstraps;
using CYDAVIK.Mastery.Reading.Videos;

namespace CYDAVIK.Games.Mastery.Reading.TeachingVideo
{
    public class Bootstrap : ReadingGameBootstrap
    {
        public override void SetupBindings(IContainer Container)
        {
            base.SetupBindings(Container);

            //Install Custom Bindings
            Container.Bind<VideoPlayer>().To<VideoPlayer>().AsSingleton();
        }
    }
}
