/*
 * Carries the name, CRC and permanence flag read from a bundle's JSON info file.
 */
namespace CYDAVIK.CDNServices.V1.Payloads
{
    public class AssetBundleInfoPayload
    {
        public string Name { get; set; }
        public string Crc { get; set; }
        public bool IsPermanent { get; set; }
    }
}
