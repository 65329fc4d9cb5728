/*
 * One key-to-target entry of a mobile config endpoint list.
 */
namespace CYDAVIK.ApiServices.V1.Payloads.MobileConfig
{
    [System.Serializable]
    public class MobileConfigPayloadPair
    {
        public string Key { get; set; }
        public string Target { get; set; }
    }
}
