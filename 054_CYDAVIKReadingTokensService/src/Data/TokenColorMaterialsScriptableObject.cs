using System;
using System.Linq;
using CYDAVIK.Reading.TokensService.Exceptions;
using UnityEngine;

namespace CYDAVIK.Reading.TokensService.Data
{
    /// <summary>
    /// Asset that maps each TokenMaterialColor to the shared material a token clones for its face
    /// and back.
    /// </summary>
    [CreateAssetMenu(fileName = "TokenColorMaterials", menuName = "ScriptableObjects/TokenColorMaterialsScriptableObject")]
    public class TokenColorMaterialsScriptableObject : ScriptableObject
    {
        #region Serialized Fields

        [SerializeField] ColorKeyPair[] _colorMaterials;

        #endregion

        #region Public Methods

        /// <summary>
        /// This method attempts to resolve a Shared Reference to a material for a Token based on it's TokenColorMaterial.
        /// This method should not be called directly - it is handled internally from the Token.
        /// In cases where there are no key pairs, it will throw an exception.
        /// In cases where the Material is not found, it will return the material for the first item in your list.
        /// If the material is null on your list, it will throw an exception.
        /// </summary>
        /// <param name="color">The color that you would like to retrieve the material for.</param>
        /// <exception cref="TokenServiceNullMaterialException"></exception>
        public Material GetMaterialForColor(TokenMaterialColor color)
        {
            // Precedence: an exact colour match first, then the first pair, and an exception if
            // the list is empty or the chosen material is null.
            Material material;

            try
            {
                // If no pair has this colour, indexing the empty array throws. The catch block
                // turns that into the fallback below. If duplicate colours exist, the first listed
                // pair wins.
                material = _colorMaterials
                    .Where(pair => pair.Color == color)
                    .ToArray()[0].Material;
            }
            catch (Exception exception)
            {
                // A missing colour is only logged here, not rethrown, so the token still gets a
                // material.
                Debug.LogException(exception);
                // Fallback: the first pair in the list. For example, if Pink is missing, the
                // material at index 0 is returned.
                if (_colorMaterials.Length > 0)
                {
                    material = _colorMaterials[0].Material;
                }
                else
                {
                    // With no pairs at all there is nothing to fall back to.
                    throw new TokenServiceEmptyColorMaterialsListException();
                }
            }

            // A pair can exist with its Material left unassigned. The same check covers the
            // fallback pair as well.
            if (material == null)
            {
                throw new TokenServiceNullMaterialException(color);
            }

            return material;
        }

        #endregion
    }

    /// <summary>
    /// An individual block of color to material setup.  Provides the ability to set any token to a specific color or material.
    /// </summary>
    [Serializable]
    internal class ColorKeyPair
    {
        #region Serialized Fields

        public TokenMaterialColor Color;
        public Material Material;

        #endregion
    }
}
