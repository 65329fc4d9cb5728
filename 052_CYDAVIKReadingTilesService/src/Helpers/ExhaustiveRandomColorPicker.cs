/*
 * Hands out random tile colors without repeats. A shuffled list of pickable TileMaterialColor
 * values is drawn from the front until empty, then rebuilt and reshuffled. Callers can start a new
 * cycle early with ResetRandomlyExhaustiveColorList. The list is the only state, kept per
 * instance.
 */
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.Reading.TilesService.Data;
using UnityEngine;

namespace CYDAVIK.Reading.TilesService.Helpers
{
    public class ExhaustiveRandomColorPicker
    {
        private List<TileMaterialColor> _colorList = new List<TileMaterialColor>();
    
        /// <summary>
        /// The argument is ignored and overwritten. The result is always the next color drawn from
        /// the list.
        /// </summary>
        public TileMaterialColor ResolveRandomColor(TileMaterialColor tileMaterialColor)
        {
            // Refills lazily on first use and again after the last color of a cycle has been
            // drawn.
            if (_colorList.Count < 1)
            {
                ResetRandomlyExhaustiveColorList();
            }

            tileMaterialColor = _colorList[0];
            _colorList.RemoveAt(0);
            return tileMaterialColor;
        }

        public void ResetRandomlyExhaustiveColorList()
        {
            _colorList.Clear();
            // Starts from every enum value. Excluded values are removed before shuffling, so they
            // never enter the draw order.
            _colorList = System.Enum.GetValues(typeof(TileMaterialColor)).Cast<TileMaterialColor>().ToList();
            RemoveInvalidItemsForRandom();
            ShuffleList();
        }

        private void ShuffleList()
        {
            // Fisher–Yates shuffle. Walking n down from the end, each slot swaps with an index
            // from 0 to n inclusive, since the int overload of Random.Range excludes its upper
            // bound. With 3 items, n=2 picks k in 0–2, then n=1 picks k in 0–1.
            var n = _colorList.Count;
            while (n > 1)
            {
                n--;
                var k = Random.Range(0, n + 1);
                (_colorList[n], _colorList[k]) = (_colorList[k], _colorList[n]);
            }
        }

        /// <summary>
        /// Random is a placeholder value, and AnimalToken and the word layouts' own materials are
        /// excluded, so none of them can be picked as a random color.
        /// </summary>
        private void RemoveInvalidItemsForRandom()
        {
            var invalidPickItems = new List<TileMaterialColor>();
            invalidPickItems.Add(TileMaterialColor.Random);
            invalidPickItems.Add(TileMaterialColor.AnimalToken);
            invalidPickItems.Add(TileMaterialColor.Wood);
            invalidPickItems.Add(TileMaterialColor.ETaxi);
            invalidPickItems.Add(TileMaterialColor.Neutral);

            foreach (var invalidItem in invalidPickItems)
            {
                // Removes one occurrence of each listed value. Values not in the list are skipped.
                var indexOfInvalidItem = _colorList.IndexOf(invalidItem);
                if (indexOfInvalidItem >= 0)
                {
                    _colorList.RemoveAt(indexOfInvalidItem);
                }
            }
        }
    }
}
