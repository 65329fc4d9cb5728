using System;
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.Reading.TokensService.Data;
using UnityEngine;

namespace CYDAVIK.Reading.TokensService.Helpers
{
    /// <summary>
    /// Hands out every real colour once, in a shuffled order, before any colour repeats. Random
    /// itself is never returned.
    /// </summary>
    public class ExhaustiveRandomColorPicker
    {
        #region Private Fields

        private List<TokenMaterialColor> _colorList = new List<TokenMaterialColor>();

        #endregion

        #region Public Methods

        /// <summary>
        /// The argument is ignored. The returned colour comes only from the pool.
        /// </summary>
        public TokenMaterialColor ResolveRandomColor(TokenMaterialColor tokenMaterialColor)
        {
            // An empty pool starts a new shuffled cycle. This also happens on the first call.
            if (_colorList.Count < 1)
            {
                ResetRandomlyExhaustiveColorList();
            }
            
            // Takes from the front and removes it. With 8 real colours, calls 1 to 8 are all
            // different, and call 9 starts a fresh shuffle.
            tokenMaterialColor = _colorList[0];
            _colorList.RemoveAt(0);

            return tokenMaterialColor;
        }

        /// <summary>
        /// Sets the Randomly Exhaustive color list back to default and begins prioritizing getting every color before any random color is returned twice
        /// </summary>
        public void ResetRandomlyExhaustiveColorList()
        {
            // clear out and add the new list so that it is not inheriting any weird object references
            _colorList.Clear();
            // Every enum value, including Random, which is taken out next.
            _colorList = new List<TokenMaterialColor>(Enum.GetValues(typeof(TokenMaterialColor)).Cast<TokenMaterialColor>().ToList());

            // Random must leave the pool before shuffling, or it could be handed back as a colour.
            RemoveRandomEnumItem();

            // Shuffling after the removal keeps the order uniform over the real colours only.
            ShuffleList();
        }

        #endregion
        
        #region Non-Public Methods

        /// <summary>
        /// Fisher–Yates shuffle. It walks from the end and swaps each slot with a random slot at or
        /// before it.
        /// </summary>
        private void ShuffleList()
        {
            var remainingElements = _colorList.Count;

            while (remainingElements > 1)
            {
                remainingElements--;
                // Unity's integer Range excludes the maximum, so the +1 lets i equal the current
                // slot, meaning the element may stay where it is.
                var i = UnityEngine.Random.Range(0, remainingElements + 1);
                (_colorList[i], _colorList[remainingElements]) = (_colorList[remainingElements], _colorList[i]);
            }
        }

        /// <summary>
        /// Does nothing if Random is not present.
        /// </summary>
        private void RemoveRandomEnumItem()
        {
            int indexToRemove = _colorList.IndexOf(TokenMaterialColor.Random);
            if (indexToRemove >= 0)
            {
                _colorList.RemoveAt(indexToRemove);
            } 
        }

        #endregion
    }
}
