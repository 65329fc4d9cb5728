/*
 * Deserialisation target for the game world configuration: Newtonsoft fills the private setters
 * through JsonProperty, and the nested classes group the settings for the dog, blurts, goal boxes,
 * bones, cards and level end area. The values are scene paths and asset keys as strings, plus view
 * data objects. Nothing here resolves or checks them; the classes only hold what was read.
 */
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Blurts;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Bones;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Cards;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Dogs;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GoalBoxes;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.ScoreBoards;
using CYDAVIK.Mastery.Reading.Shared.V1.LookAt;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using Newtonsoft.Json;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GameWorld.Data
{
    /// <summary>
    /// Game world configuration read from the content set: scene paths, prefab keys and the view data
    /// of each kind of object.
    /// </summary>
    internal class GameWorldData
    {
        [JsonProperty] public string CameraPath { get; private set; }
        [JsonProperty] public string NewCameraPath { get; private set; }
        [JsonProperty] public string OldScoreCamera { get; private set; }
        [JsonProperty] public string RoundShadowPrefabKey { get; private set; }
        [JsonProperty] public string ShadowSquarePrefabKey { get; private set; }
        /// <summary>
        /// Kept in inches rather than pixels or world units; nothing here converts it for a
        /// particular screen.
        /// </summary>
        [JsonProperty] public Vector2 DragOffsetInInches { get; private set; }
        [JsonProperty] public int ExitAnimationVersionCount { get; private set; }
        /// <summary>
        /// Each section holds one kind of object's keys, locations and default view data; a section
        /// left out of the JSON stays null.
        /// </summary>
        [JsonProperty] public DogData DogData { get; private set; }
        [JsonProperty] public BlurtsData BlurtsData { get; private set; }
        [JsonProperty] public GoalBoxData GoalBoxData { get; private set; }
        [JsonProperty] public BonesData BonesData { get; private set; }
        [JsonProperty] public CardsData CardsData { get; private set; }
        [JsonProperty] public LevelEndAreaData LevelEndAreaData { get; private set; }
    }

    /// <summary>
    /// SpawnLocation and RestLocation are separate strings, so the dog can appear in one place and
    /// settle in another; DogViewData is the type DogModel takes.
    /// </summary>
    internal class DogData
    {
        [JsonProperty] public string PrefabKey { get; private set; }
        [JsonProperty] public string SpawnLocation { get; private set; }
        [JsonProperty] public string RestLocation { get; private set; }
        [JsonProperty] public DogViewData DogViewData { get; private set; }
    }

    internal class BlurtsData
    {
        /// <summary>
        /// Blurts list several prefab keys, while the dog, bones and cards each name a single
        /// PrefabKey.
        /// </summary>
        [JsonProperty] public string[] PrefabKeys { get; private set; }
        [JsonProperty] public string MaterialsMapKey { get; private set; }
        [JsonProperty] public string JumpCurveInfoKey { get; private set; }
        [JsonProperty] public string[] NormalWalkStyleKeys { get; private set; }
        [JsonProperty] public string[] RandomAnimationKeys { get; private set; }
        /// <summary>
        /// Normal and tutorial spawn regions are separate path lists, so tutorial rounds can place
        /// blurts apart from normal ones.
        /// </summary>
        [JsonProperty] public string[] NormalSpawnRegionPaths { get; private set; }
        [JsonProperty] public string[] TutorialSpawnRegionPaths { get; private set; }
        [JsonProperty] public string RestRegionMarkerPath { get; private set; }
        [JsonProperty] public LookAtViewData LookAtViewData { get; private set; }
        [JsonProperty] public BlurtViewData DefaultBlurtViewData { get; private set; }
    }

    internal class GoalBoxData
    {
        [JsonProperty] public string PulseVfxKey { get; private set; }
        [JsonProperty] public string BurstVfxKey { get; private set; }
        [JsonProperty] public GoalBoxViewData DefaultGoalBoxViewData { get; private set; }
    }

    /// <summary>
    /// Besides the bone prefab, the pile prefab is chosen by count: for a pile of 3 treats, 3 fills
    /// the format's placeholder.
    /// </summary>
    internal class BonesData
    {
        [JsonProperty] public string PrefabKey { get; private set; }
        [JsonProperty] public string PushBoneGoPath { get; private set; }
        /// <summary>
        /// Takes one placeholder, filled with the number of treats in the pile.
        /// </summary>
        [JsonProperty] public string TreatsPileCountPrefabKeyFormat { get; private set; }
        [JsonProperty] public IntroBonesPileData IntroBonesPileData { get; private set; }
        [JsonProperty] public ShadowViewData ShadowViewData { get; private set; }
    }

    internal class CardsData
    {
        [JsonProperty] public string PrefabKey { get; private set; }
        [JsonProperty] public CardViewData CardViewData { get; private set; }
    }

    internal class LevelEndAreaData
    {
        [JsonProperty] public string LevelEndAreaGoPath { get; private set; }
        [JsonProperty] public string ScoreBoardKey { get; private set; }
        [JsonProperty] public string ScoreBoardSpawnLocation { get; private set; }
        /// <summary>
        /// RoundEndPosition is a single location, whereas the level end looks blurt positions up by
        /// how many blurts celebrate; a table of n entries covers counts 1 to n only.
        /// </summary>
        [JsonProperty] public string RoundEndPosition { get; private set; }
        /// <summary>
        /// Entry i holds the position paths for a celebration of i + 1 blurts.
        /// </summary>
        [JsonProperty] public string[][] LevelEndBlurtPositionPathsByCount { get; private set; }
        [JsonProperty] public ScoreBoardViewData ScoreBoardViewData { get; private set; }
        [JsonProperty] public BlurtCelebrationViewData DefaultCelebrationViewData { get; private set; }
    }
}
