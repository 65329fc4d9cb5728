using CYDAVIK.AnimationSequencing.Factories;
using CYDAVIK.AnimationSequencing.Managers;
using UnityEngine;
using Zenject;

namespace CYDAVIK.AnimationSequencing.Installers
{
    /// <summary>
    /// Installs AnimationSequence Managers and Factories.
    /// </summary>
    public class AnimationSequencingInstaller : Installer<AnimationSequencingInstaller>
    {
        /// <summary>
        /// Each binding is skipped if one already exists, so installing twice or in nested
        /// containers does not throw.
        /// </summary>
        public override void InstallBindings()
        {
            /* Bind the Animation Sequence Manager. Calls that bind AnimationSequences will return an instance of this manager.  */
            if (!Container.HasBinding<AnimationSequenceManager>())
            {
                // NonLazy creates the manager when the container starts, so one shared manager
                // exists before any factory asks for it.
                Container.Bind<AnimationSequenceManager>().AsSingle().NonLazy();
            }
            
            if (!Container.HasBinding<AnimationSequenceFactory>())
            {
                Container.Bind<AnimationSequenceFactory>().AsSingle().NonLazy();
            }
        }
    }
}
