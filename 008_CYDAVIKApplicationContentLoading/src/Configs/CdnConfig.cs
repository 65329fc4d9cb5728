/*
 * Holds one process-wide CDN base address in a static, writable property; the default value
 * applies until some caller assigns another.
 */
namespace CYDAVIK.ApplicationContentLoading.Configs
{
    public sealed class CdnConfig
    {
        // ================================================================ //
        #region <<---- PROPERTIES ---->>
        
        public static string CdnAddress { get; set; } = "https://dev.content-cdn.example";
        
        #endregion // PROPERTIES
        // ================================================================ //
    }
}
