/*
 * Web payload listing endpoint mappings as key and target pairs.
 */
using CYDAVIK.WebServices.V1.Interfaces;
using System;
namespace CYDAVIK.ApiServices.V1.Payloads.MobileConfig
{
    [Serializable]
    public class MobileConfigPayload : IWebPayload
    {
        public MobileConfigPayloadPair[] Endpoints { get; set; }
    }
}
