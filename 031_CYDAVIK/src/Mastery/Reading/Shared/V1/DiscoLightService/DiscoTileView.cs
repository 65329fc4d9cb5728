/*
 * Holds a tile's material, which is set in the inspector or fetched from the GameObject's
 * Renderer.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.DiscoLightService
{
    public class DiscoTileView : DiscoMonobehavior
    {
        [SerializeField]
        protected Material _material;

        public void ResetLocalMaterialReference()
        {
            _material = gameObject.GetComponent<Renderer>().material;
        }
    }
}
