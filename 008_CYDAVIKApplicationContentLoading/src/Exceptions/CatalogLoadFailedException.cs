/*
 * Wraps a failed catalog load in one exception whose text holds the catalog path and the caught
 * exception's message. The caught exception itself is not attached as InnerException.
 */
using System;

namespace CYDAVIK.ApplicationContentLoading.Exceptions
{
    public class CatalogLoadFailedException : Exception
    {
        // ================================================================ //
        #region <<---- CONSTS ---->>

        private const string ExceptionMessage =
            "Failed to load catalog: <color=lime>{0}</color>\n\n{1}";

        #endregion // CONSTS
        // ================================================================ //
        public CatalogLoadFailedException(string catalogPath, Exception originalException) : 
            base(string.Format(ExceptionMessage, catalogPath, originalException.Message)) {}
    }
}
