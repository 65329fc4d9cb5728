/*
 * Wraps a finished WWW download: it copies the error text, then reads the payload as T by
 * comparing T against each supported type in turn.
 */
using CYDAVIK.AssetServices.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.AssetServices.V1.Core
{
    public class RemoteAssetResponse<T> : IRemoteAssetResponse<T>
    {
        public T Asset { get; private set; }

        public string Error { get; private set; }

        public void Initialize(WWW www)
        {
            Error = www.error;
            // Dispose below runs only on the string, byte[], AssetBundle and unmatched paths,
            // because the AudioClip and Texture2D branches return first; an unmatched T leaves
            // Asset at its default.
            if (typeof(T) == typeof(AudioClip))
            {
                Asset = (T) (object) www.GetAudioClip();
                return;
            }

            if (typeof(T) == typeof(Texture2D))
            {
                Asset = (T) (object) www.texture;
                return;
            }

            if (typeof(T) == typeof(string))
                Asset = (T) (object) www.text;

            if (typeof(T) == typeof(byte[]))
                Asset = (T) (object) www.bytes;

            if (typeof(T) == typeof(AssetBundle))
                Asset = (T) (object) www.assetBundle;

            // Dispose of any remaining resources.
            www.Dispose();
        }
    }
}
