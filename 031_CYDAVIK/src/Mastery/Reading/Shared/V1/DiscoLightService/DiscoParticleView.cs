/*
 * Holds a tile's ParticleSystem, which is set in the inspector or re-fetched from the same
 * GameObject.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.DiscoLightService
{
    public class DiscoParticleView : DiscoMonobehavior
    {
        [SerializeField]
        protected ParticleSystem _particle;

        public void ResetLocalParticleReference()
        {
            _particle = gameObject.GetComponent<ParticleSystem>();
        }
    }
}
