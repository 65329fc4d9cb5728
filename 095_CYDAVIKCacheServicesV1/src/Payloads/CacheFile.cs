namespace CYDAVIK.CacheServices.V1.Payloads
{
    /// <summary>
    /// One cached download: the key it is stored under, the checksum it had and its file on disk.
    /// </summary>
    public class CacheFile
    {
        public string Key { get; set; }
        public string Checksum { get; set; }
        public string FilePath { get; set; }
    }
}
