/*
 * Adds VideoPlayer as a singleton on top of the base reading-game bindings, so every injection
 * from this container, including the song controller's, shares one player.
 */
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Bootstraps;
using CYDAVIK.Mastery.Reading.Videos;

namespace CYDAVIK.Games.Mastery.Reading.Song
{
    public class Bootstrap : ReadingGameBootstrap
    {
        public override void SetupBindings(IContainer container)
        {
            base.SetupBindings(container);
            container.Bind<VideoPlayer>().To(typeof(VideoPlayer)).AsSingleton();
        }
    }
}
