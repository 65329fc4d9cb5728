/*
 * Describes one content item to load, with its load type held as text that defaults to
 * AssetBundle.
 */
using System;
using CYDAVIK.GameSdk.V1.Interfaces;

public class RuntimeContentItemPayload : IContentItemPayload
{
    public string Name { get; set; }
    
    public string ContentPath { get; set; }

    public string BundleName { get; set; }
    
    /// <summary>
    /// Load type of the asset (e.g. AssetBundle)
    /// </summary>
    public string LoadType { get; set; }

    public RuntimeContentItemPayload(string name, string contentPath, string bundleName, string loadType = "AssetBundle")
    {
        Name = name;
        ContentPath = contentPath;
        BundleName = bundleName;
        LoadType = loadType;
    }

    public ContentLoadType GetLoadType()
    {
        // Enum.Parse is case-sensitive here: a LoadType naming no ContentLoadType member throws
        // ArgumentException, and null throws ArgumentNullException.
        return (ContentLoadType)Enum.Parse(typeof(ContentLoadType), LoadType);
    }
}
