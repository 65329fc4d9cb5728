/*
 * Thrown by the sequence players' Init when their data fails validation. The detail text is
 * wrapped in a rich-text color tag.
 */
using System;

namespace CYDAVIK.Reading.TilesService.Exceptions
{
    public class TileServiceInvalidDataOnSequencePlayer : Exception
    {
        #region Local
        private const string _message = "The data on the sequence player was not correct: <color=lime>{0}</color>";
        
        public TileServiceInvalidDataOnSequencePlayer(string errorMessage) : base(string.Format(_message,errorMessage))

        {
        }
        #endregion
    }
}
