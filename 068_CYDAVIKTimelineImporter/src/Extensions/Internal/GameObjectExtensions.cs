/*
 * Builds a slash-separated path from just below the root down to a GameObject. The root's name is
 * left out, so the path can be passed to the root's Transform.Find. For Root/A/B, object B yields
 * "A/B". A root object yields an empty string, and null yields null.
 */
using System;
using UnityEngine;

namespace CYDAVIK.TimelineImporter.Extensions.Internal
{
    internal static class GameObjectExtensions
    {
        /// <summary>
        /// Return the full path from the GameObject hierarchy
        /// </summary>
        /// <param name="gameObject"></param>
        /// <returns></returns>
        internal static string GetGameObjectPath(this GameObject gameObject)
        {
            if (gameObject == null)
            {
                return null;
            }

            var transform = gameObject.transform;
            if (transform.parent == null)
            {
                return String.Empty;
            }

            var path = String.Empty;
            while (transform != null)
            {
                path = transform.gameObject.name + path;
                transform = transform.parent;
                if (transform.parent == null)
                {
                    break;
                }

                path = "/" + path;
            }

            return path;
        }
    }
}
