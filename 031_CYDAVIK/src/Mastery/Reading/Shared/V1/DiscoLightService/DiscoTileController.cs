/*
 * Material tile: refreshing references fetches the renderer's material, and each new texture is
 * assigned to that material's "_BaseMap" property.
 */
using System;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.DiscoLightService
{
    [Serializable]
    public class DiscoTileController : DiscoTileView
    {
        public override void UpdateLocalReferences()
        {
            ResetLocalMaterialReference();
        }

        public override void SetProperties(Texture newTexture)
        {
            _material.SetTexture("_BaseMap", newTexture);
        }
    }
}
