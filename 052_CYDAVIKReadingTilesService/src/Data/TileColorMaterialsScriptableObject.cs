/*
 * A ScriptableObject asset holds an inspector-filled list of color/material pairs and resolves a
 * TileMaterialColor to its material. Lookup falls back to the first pair rather than failing, and
 * throws only when no usable material exists.
 */
using System;
using System.Linq;
using CYDAVIK.Reading.TilesService.Exceptions;
using UnityEngine;

namespace CYDAVIK.Reading.TilesService.Data
{
    [CreateAssetMenu(fileName = "TileColorMaterials", menuName = "ScriptableObjects/TileColorMaterialsScriptableObject")]
    public class TileColorMaterialsScriptableObject : ScriptableObject
    {
        [SerializeField] private ColorKeyPair[] _colorMaterials;
    
        public Material GetMaterialForColor(TileMaterialColor color)
        {
            Material material;
            try
            {
                // Takes the first matching pair. When no pair matches, indexing the empty array
                // throws, and the catch below handles it.
                material = _colorMaterials.Where(pair => pair.Color == color).ToArray()[0].Material;    
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                // After logging, the first configured material stands in, so an unmatched color
                // still renders. Only an empty list is fatal.
                if (_colorMaterials.Length > 0)
                {
                    material = _colorMaterials[0].Material;
                }
                else
                {
                    throw new TileServiceEmptyColorMaterialsListException();
                }
            }

            // A matched or fallback pair can still have no material assigned. The exception names
            // the requested color, not the fallback's.
            if (material == null)
            {
                throw new TileServiceNullMaterialException(color);
            }
            
            return material;
        }
    }
}
