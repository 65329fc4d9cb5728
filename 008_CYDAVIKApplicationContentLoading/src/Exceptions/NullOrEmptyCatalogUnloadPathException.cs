/*
 * Raised by UnloadCatalog before any lookup when the path is null, empty or whitespace only. It
 * carries a fixed message and no path.
 */
using System;

namespace CYDAVIK.ApplicationContentLoading.Exceptions
{
    public class NullOrEmptyCatalogUnloadPathException : Exception
    {
        // ================================================================ //
        #region <<---- CONSTS ---->>

        private const string ExceptionMessage = 
            "Can't unload a catalog with a null, empty, or whitespace path.";

        #endregion // CONSTS
        // ================================================================ //
        
        public NullOrEmptyCatalogUnloadPathException() : base(ExceptionMessage) {}
    }
}
