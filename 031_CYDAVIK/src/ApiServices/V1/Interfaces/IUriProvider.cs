/*
 * Resolves endpoint paths to full URIs relative to the host path passed to Setup.
 */
using System;

namespace CYDAVIK.ApiServices.V1.Interfaces {
    public interface IUriProvider {
        void Setup(Uri hostPath);
        
        Uri GetFullUri(string endpointPath);
    }
}
