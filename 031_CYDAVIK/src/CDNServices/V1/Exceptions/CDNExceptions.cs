namespace CYDAVIK.CDNServices.V1.Exceptions
{
  using CYDAVIK.CDNServices.V1.Interfaces;
  using System;

  /// <summary>
  /// This exception carries no payload or message.
  /// </summary>
  public class AssetBundleLoadException : Exception
  {
  }

  public class InvalidAssetException : Exception
  {
    public ICDNRequest CdnRequest { get; }

    public InvalidAssetException(ICDNRequest cdnRequest)
    {
      CdnRequest = cdnRequest;
    }
  }

  /// <summary>
  /// Thrown when a download succeeds but yields no bundle. FileUri names the source.
  /// </summary>
  public class InvalidBundleException : Exception
  {
    public Uri FileUri { get; set; }

    public InvalidBundleException(Uri fileUri)
    {
      FileUri = fileUri;
    }
  }

  /// <summary>
  /// Thrown when neither a manifest nor any manifest it includes has the requested key.
  /// </summary>
  public class ManifestValueMissingException : Exception
  {
    public ManifestValueMissingException(string message)
      : base(message)
    {
    }
  }
}
