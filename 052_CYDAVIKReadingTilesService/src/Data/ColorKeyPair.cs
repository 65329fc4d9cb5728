/*
 * Serializable pairing of one tile color with the material used to render it.
 */
using System;
using UnityEngine;

namespace CYDAVIK.Reading.TilesService.Data
{
    [Serializable]
    internal class ColorKeyPair
    {
        public TileMaterialColor Color;
        public Material Material;
    }
}
