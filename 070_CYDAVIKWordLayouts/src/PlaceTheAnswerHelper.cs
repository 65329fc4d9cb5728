using System;
using CYDAVIK.AudioService;
using CYDAVIK.Mastery.DragAndDrop.Code.Data.SchemaConfigData;
using CYDAVIK.TemplatesGameLogic.Data;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Random = UnityEngine.Random;

namespace CYDAVIK.WordLayouts
{
    /// <summary>
    /// Class to hold helper methods for Place the Answer widget
    /// </summary>
    public static class PlaceTheAnswerHelper
    {
        private const float WaDragItemReturnTime = 0.33f;
        
        /// <summary>
        /// Method to Configure container transform from PSD data
        /// </summary>
        /// <param name="target">Container</param>
        /// <param name="widgetData">Data with the PSD info</param>
        public static void SetPosAndSize(Transform target,PSDLayerData widgetData)
        {
            RectTransform rectTransform = target.GetComponent<RectTransform>();
            // The layer's x and y go to world position, not anchored position, so they only land
            // where intended when the canvas maps world units to the layout's pixel space.
            rectTransform.position =  new Vector3(widgetData.x,widgetData.y);
            // Size is set against the current anchors, so anchors must be fixed before this call
            // for width and height to come out as given.
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, widgetData.width);
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, widgetData.height);
        }
        /// <summary>
        /// Method to load the Sound Confit data from a string key
        /// </summary>
        /// <param name="key"></param>
        /// <returns>a <see cref="SoundConfig"/></returns>
        public static async UniTask<SoundConfig> LoadSoundConfig(string key)
        {
            string.IsNullOrEmpty(key);

            return null;
        }
        /// <summary>
        /// Methos to shuffle an array by reference
        /// </summary>
        /// <param name="scrambleMe">array</param>
        /// <typeparam name="T">any object</typeparam>
        public static void ShuffleArray <T>(T[] scrambleMe)
        {
            // An empty array skips the loop and stays as it is.
            int length = scrambleMe.Length;

            for (int i = 0; i < length; ++i) {
                // Each slot swaps with any index in the whole array, so the orders are not all
                // equally likely; every element is still kept exactly once.
                int index = Random.Range(0, length);
                (scrambleMe[i], scrambleMe[index]) = (scrambleMe[index], scrambleMe[i]);
            }
        }
        /// <summary>
        /// Every call builds a new configuration whose dragged item tweens back in 0.33 seconds.
        /// </summary>
        public static RaycastSchemaConfiguration CreateDragDropSchemaConfigurationObject()
        {
            var schemaConfig = new RaycastSchemaConfiguration
            {
                TweenTime = WaDragItemReturnTime
            };

            return schemaConfig;
        }
    }
}
