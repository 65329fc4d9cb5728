/*
 * Thrown when the pair found for a color, or the fallback pair, has no material. The message names
 * the requested color.
 */
using System;
using CYDAVIK.Reading.TilesService.Data;

namespace CYDAVIK.Reading.TilesService.Exceptions
{
    public class TileServiceNullMaterialException : Exception
    {
        private const string _message = "Material was null on serializable object for color: <color=lime>{0}</color>";
        
        public TileServiceNullMaterialException(TileMaterialColor color) : base(string.Format(_message, color))
        {
        }
    }
}
