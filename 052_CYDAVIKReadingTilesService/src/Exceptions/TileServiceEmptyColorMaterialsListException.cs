/*
 * Thrown when the color material asset has no pairs, so not even a fallback material exists.
 */
using System;

namespace CYDAVIK.Reading.TilesService.Exceptions
{
    public class TileServiceEmptyColorMaterialsListException : Exception
    {
        private const string _message = "There are no key pairs found on serialized object - TileColorMaterials";
        
        public TileServiceEmptyColorMaterialsListException() : base(_message)
        {
        }
    }
}
