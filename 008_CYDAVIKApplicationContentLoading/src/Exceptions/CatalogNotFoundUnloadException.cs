/*
 * Raised when unloading a path that is not a key in the loader's table, meaning nothing was
 * recorded under that locator id. The message embeds the path in Unity rich-text color tags.
 */
using System;

namespace CYDAVIK.ApplicationContentLoading.Exceptions
{
    public class CatalogNotFoundUnloadException: Exception
    {
        // ================================================================ //
        #region <<---- CONSTS ---->>

        private const string ExceptionMessage =
            "No catalog with path <color=lime>{0}</color> has been loaded, and thus can not be unloaded.";

        #endregion // CONSTS
        // ================================================================ //
        
        public CatalogNotFoundUnloadException(string path) : base(string.Format(ExceptionMessage, path)) {}
    }
}
