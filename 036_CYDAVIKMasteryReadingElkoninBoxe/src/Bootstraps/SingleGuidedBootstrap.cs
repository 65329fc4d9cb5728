/*
 * Uses the shared SoundHound bindings and adds SingleSoundValidityStrategy as the
 * IValidityStrategy, after the base bindings are in place.
 */
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GameData;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Bootstraps
{
    internal class SingleGuidedBootstrap: SoundHoundGameBootstrap
    {
        public override void SetupBindings(IContainer container)
        {
            base.SetupBindings(container);
            
            container.Bind<IValidityStrategy>().To<SingleSoundValidityStrategy>();
        }
    }
}
