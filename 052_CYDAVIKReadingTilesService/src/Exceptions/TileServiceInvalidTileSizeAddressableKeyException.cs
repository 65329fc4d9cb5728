/*
 * Reports the name of an addressable that failed to load, wrapped in a rich-text color tag in the
 * message.
 */
using System;

namespace CYDAVIK.Reading.TilesService.Exceptions
{
    public class TileServiceInvalidTileSizeAddressableKeyException : Exception
    {
        private const string _message = "Failed to load addressable <color=lime>{0}</color>";
        
        public TileServiceInvalidTileSizeAddressableKeyException(string addressableName) : base(string.Format(_message, addressableName))
        {
        }
    }
}
