/*
 * Holds the fixed settings for the game world, set once in the constructor and read-only
 * afterwards. It carries the scene paths the controller uses to find the camera, stage and
 * buttons, a drag offset in inches, and the content keys for the round and square shadow prefabs.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SentenceShow.GameWorld.Data
{
    internal class GameWorldData
    {
        public string CameraPath { get; private set; }
        public Vector2 DragOffsetInInches { get; private set; }
        public string HomeButtonPath { get; private set; }
        public string EarButtonPath { get; private set; }
        public string PictureButtonPath { get; private set; }
        public string StagePath { get; private set; }
        public string SubmitButtonPath { get; private set; }
        public string CurtainButtonPath { get; private set; }
        public string RoundShadowPrefabKey { get; private set; }
        public string ShadowSquarePrefabKey { get; private set; }

        /// <summary>
        /// Values are stored exactly as given, with no checks. A path that matches no object only
        /// shows up later, when the controller's setup step for it fails.
        /// </summary>
        public GameWorldData(string cameraPath, Vector2 dragOffsetInInches, string homeButtonPath, string earButtonPath, string pictureButtonPath, string stagePath, string submitButtonPath, string curtainButtonPath, string roundShadowPrefabKey, string shadowSquarePrefabKey)
        {
            CameraPath = cameraPath;
            DragOffsetInInches = dragOffsetInInches;
            HomeButtonPath = homeButtonPath;
            EarButtonPath = earButtonPath;
            PictureButtonPath = pictureButtonPath;
            StagePath = stagePath;
            SubmitButtonPath = submitButtonPath;
            CurtainButtonPath = curtainButtonPath;
            RoundShadowPrefabKey = roundShadowPrefabKey;
            ShadowSquarePrefabKey = shadowSquarePrefabKey;
        }
    }
}
