/*
 * Gathers the scene settings the game world reads: object and collider paths, prefab keys, phoneme
 * keys, camera and robot trigger and tag names, plus the nested BlurtsData and PinballMachineData.
 * Every setter is private, so values are fixed when the constructor runs, though the
 * ElongatedPhonemes array and the nested objects are held by reference. Most values are plain
 * strings, which makes the constructor's argument order the main thing to get right.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SlimeTime.GameWorld.Data
{
    internal class GameWorldData
    {
        public string AmbientLightColor { get; private set; }
        public string CameraPath { get; private set; }
        /// <summary>
        /// Vector2 is a Unity struct, so this offset is copied on assignment and on each read.
        /// </summary>
        public Vector2 DragOffsetInInches { get; private set; }
        public string HomeButtonPath { get; private set; }
        public BlurtsData BlurtsData { get; private set; }
        public string RoundShadowPrefabKey { get; private set; }
        public string ShadowSquarePrefabKey { get; private set; }
        public string BlurtDragZPositionObjectPath { get; private set; }
        public string LeftBlurtColliderPath { get; private set; }
        public string DeskColliderPath { get; private set; }
        public string RightBlurtColliderPath { get; private set; }
        public string BlurtPhonemeKey { get; private set; }
        public string BlurtElongatedPhonemeKey { get; private set; }
        /// <summary>
        /// Held by reference, so edits to the caller's array show through this property.
        /// </summary>
        public string[] ElongatedPhonemes { get; private set; }
        /// <summary>
        /// Nested data for the pinball machine, passed in already built.
        /// </summary>
        public PinballMachineData PinballMachineData { get; private set; }
        public string ScoreCardScenePath { get; private set; }
        /// <summary>
        /// Trigger, flag and tag members hold names only; this class checks none of them.
        /// </summary>
        public string CameraZoomInTrigger { get; private set; }
        public string CameraZoomOutTrigger { get; private set; }
        public string CameraPanUpFlag { get; private set; }
        public string CameraSlimeDunkPanFlag { get; private set; }
        public string CameraLaunchTrigger { get; private set; }
        public string CameraToLaunchTrigger { get; private set; }
        /// <summary>
        /// From here down the names use single-capital spelling such as Cameraintrotrigger, and
        /// references must match it exactly.
        /// </summary>
        public string Cameraintrotrigger { get; private set; }
        public string Cameraoutrotrigger { get; private set; }
        public string Cameraoutrofailtrigger { get; private set; }
        public string Robotsunhittag { get; private set; }
        public string Robotoutrotrigger { get; private set; }
        public string Robotintrotrigger { get; private set; }
        public string Robotslimetag { get; private set; }
		public string Slimeoutroplaytrigger { get; private set; }
		public string Robotintrofinishedtag { get; private set; }
        public string Robotoutrofinishedtag { get; private set; }

        /// <summary>
        /// Declared apart from the other robot tags but filled the same way, from the last
        /// constructor argument.
        /// </summary>
        public string Robotgiggletag { get; private set; }

        /// <summary>
        /// Parameter order differs from property order: pinballMachineData, scoreCardScenePath and
        /// blurtsData follow the shadow prefab keys, and deskColliderPath comes after
        /// cameraToLaunchTrigger rather than beside the blurt collider paths. Thirty of the 33
        /// parameters are strings or a string array, so with positional calls a swap such as
        /// cameraoutrotrigger with cameraoutrofailtrigger compiles without error.
        /// </summary>
        public GameWorldData
        (
            string ambientLightColor,
            string cameraPath,
            Vector2 dragOffsetInInches,
            string homeButtonPath,
            string roundShadowPrefabKey,
            string shadowSquarePrefabKey,
            PinballMachineData pinballMachineData,
            string scoreCardScenePath,
            BlurtsData blurtsData,
            string blurtDragZPositionObjectPath,
            string leftBlurtColliderPath,
            string rightBlurtColliderPath,
            string blurtPhonemeKey,
            string blurtElongatedPhonemeKey,
            string[] elongatedPhonemes,
            string cameraZoomInTrigger,
            string cameraZoomOutTrigger,
            string cameraLaunchTrigger,
            string cameraToLaunchTrigger,
            string deskColliderPath,
            string cameraPanUpFlag,
            string cameraSlimeDunkPanFlag,
            string cameraintrotrigger,
            string cameraoutrotrigger,
            string cameraoutrofailtrigger,
            string robotsunhittag,
            string robotoutrotrigger,
            string robotintrotrigger,
            string robotslimetag,
            string slimeoutroplaytrigger,
            string robotintrofinishedtag,
            string robotoutrofinishedtag,
            string robotgiggletag
        )
        {
            AmbientLightColor = ambientLightColor;
            CameraPath = cameraPath;
            DragOffsetInInches = dragOffsetInInches;
            HomeButtonPath = homeButtonPath;
            RoundShadowPrefabKey = roundShadowPrefabKey;
            ShadowSquarePrefabKey = shadowSquarePrefabKey;
            PinballMachineData = pinballMachineData;
            ScoreCardScenePath = scoreCardScenePath;
            BlurtsData = blurtsData;
            BlurtDragZPositionObjectPath = blurtDragZPositionObjectPath;
            LeftBlurtColliderPath = leftBlurtColliderPath;
            RightBlurtColliderPath = rightBlurtColliderPath;
            BlurtPhonemeKey = blurtPhonemeKey;
            BlurtElongatedPhonemeKey = blurtElongatedPhonemeKey;
            ElongatedPhonemes = elongatedPhonemes;
            CameraZoomInTrigger = cameraZoomInTrigger;
            CameraZoomOutTrigger = cameraZoomOutTrigger;
            CameraLaunchTrigger = cameraLaunchTrigger;
            CameraToLaunchTrigger = cameraToLaunchTrigger;
            DeskColliderPath = deskColliderPath;
            CameraPanUpFlag = cameraPanUpFlag;
            CameraSlimeDunkPanFlag = cameraSlimeDunkPanFlag;
            Cameraintrotrigger = cameraintrotrigger;
            // Assignment order here differs from the parameter order; each property still receives
            // the argument of the matching name.
            Cameraoutrofailtrigger = cameraoutrofailtrigger;
            Cameraoutrotrigger = cameraoutrotrigger;
            Robotsunhittag = robotsunhittag;
            Robotoutrotrigger = robotoutrotrigger;
            Robotintrotrigger = robotintrotrigger;
            Robotslimetag = robotslimetag;
            Slimeoutroplaytrigger = slimeoutroplaytrigger;
            Robotintrofinishedtag = robotintrofinishedtag;
            Robotoutrofinishedtag = robotoutrofinishedtag;
            Robotgiggletag = robotgiggletag;

		}
    }
}
