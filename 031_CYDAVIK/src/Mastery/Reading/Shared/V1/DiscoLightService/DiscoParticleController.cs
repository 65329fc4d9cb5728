/*
 * Particle tile: refreshing references re-fetches its ParticleSystem. It plays the particle only
 * when handed a texture named "WhitePixel"; any other texture is ignored and does not stop it.
 */
using System;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.DiscoLightService
{
    [Serializable]
    public class DiscoParticleController : DiscoParticleView
    {
        public override void UpdateLocalReferences()
        {
            ResetLocalParticleReference();
        }
        
        public override void SetProperties(Texture newTexture)
        {
            if (newTexture.name == "WhitePixel")
            {
                _particle.Play();
            }
        }
    }
}
