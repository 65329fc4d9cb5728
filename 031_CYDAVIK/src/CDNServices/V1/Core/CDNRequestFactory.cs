 /*
  * Builds a CDNRequest from a manifest path and key, with cache priority zero and no variables.
  */
 using CYDAVIK.CDNServices.V1.Interfaces;

 namespace CYDAVIK.CDNServices.V1.Core
 {
     public class CDNRequestFactory : ICDNRequestFactory
     {
         public ICDNRequest Create(string manifestPath, string key)
         {
             return new CDNRequest(manifestPath, key);
         }
     }
 }
