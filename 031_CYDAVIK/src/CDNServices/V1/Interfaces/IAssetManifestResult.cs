/*
 * Pairs a loaded asset manifest with its rendered path and a versioned form of that path.
 */
using CYDAVIK.CDNServices.V1.Payloads;

namespace CYDAVIK.CDNServices.V1.Interfaces {
    public interface IAssetManifestResult {
        IAssetManifest AssetManifest { get; set; }
        string RenderedPath { get; set; }
        string VersionedRenderedPath { get; set; }
    }
}
