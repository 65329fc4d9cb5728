/*
 * Exception whose message inserts the given asset name into a fixed text about failing to load a
 * node's asset.
 */
using System;

namespace CYDAVIK.NodeAssetService.Exceptions
{
    public class NodeAssetLoadException : Exception
    {
        private const string _message = "Could not load requested asset for node {0}";
        
        public NodeAssetLoadException(string assetName) : base(string.Format(_message, assetName))
        {
            
        }
    }
}
