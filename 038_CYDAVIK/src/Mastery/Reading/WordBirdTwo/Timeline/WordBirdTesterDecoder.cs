/*
 * Resolves string keys from a TimelineLookupReference to scene objects that are assigned in the
 * Unity inspector, overriding GetObject from TimelineTesterDecoder. The public fields hold the
 * references, and GetObject picks one by matching the key against a fixed list of string cases. An
 * unknown key and a known key whose field is unassigned each log a distinct error, and both return
 * null to the caller. The fields must be filled in the inspector before any lookup runs, since
 * nothing here finds or creates them at runtime.
 */
using CYDAVIK.Mastery.Timeline;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.Timeline
{
    /// <summary>
    /// Each public field is serialized by Unity and paired with a case label of the same spelling
    /// in GetObject, so renaming a field without also renaming its string case makes that key fall
    /// to the default branch.
    /// </summary>
    public class WordBirdTesterDecoder : TimelineTesterDecoder
    {
        /// <summary>
        /// Chickadee references: position, animation and its own audio channel, each reachable by
        /// its own key.
        /// </summary>
        public Transform ChickadeeTransform;
        public Animator ChickadeeAnimator;
        public AudioSource ChickadeeAudioSource;
        
        
        public Transform CuckooTransform;
        public Animator CuckooAnimator;
        /// <summary>
        /// Cuckoo_ArmRoot is a GameObject rather than a component; GetObject returns
        /// UnityEngine.Object, so GameObjects and components share the same return path.
        /// </summary>
        public GameObject Cuckoo_ArmRoot;
        public Transform Cuckoo_TileMountPoint;
        public AudioSource TileAudioSource;
        
        /// <summary>
        /// Nine numbered tiles plus one bonus tile, each split into a Transform and an Animator
        /// with separate keys, so a timeline asks for "Tile3Transform" or "Tile3Animator"
        /// individually.
        /// </summary>
        public Transform Tile1Transform;
        public Animator Tile1Animator;
        public Transform Tile2Transform;
        public Animator Tile2Animator;
        public Transform Tile3Transform;
        public Animator Tile3Animator;
        public Transform Tile4Transform;
        public Animator Tile4Animator;
        public Transform Tile5Transform;
        public Animator Tile5Animator;
        public Transform Tile6Transform;
        public Animator Tile6Animator;
        public Transform Tile7Transform;
        public Animator Tile7Animator;
        public Transform Tile8Transform;
        public Animator Tile8Animator;
        public Transform Tile9Transform;
        public Animator Tile9Animator;
        public Transform BonusTileTransform;
        public Animator BonusTileAnimator;
        
        public Animator BirdHouseAnimator;
        /// <summary>
        /// Three boss tile start locators, looked up by their full field name as the key.
        /// </summary>
        public Transform BirdHouse_Locator_BossTileStart01_Transform;
        public Transform BirdHouse_Locator_BossTileStart02_Transform;
        public Transform BirdHouse_Locator_BossTileStart03_Transform;
        
        public Transform Birdhouse_Locator_Chick_Transform;
        /// <summary>
        /// Isolation tile locators come as Start, MidPoint and EndPoint sets for tiles 01 to 04;
        /// declaration order differs between sets, which does not matter because lookup is by key,
        /// not position.
        /// </summary>
        public Transform Birdhouse_Locator_IsolationTile01_Start;
        public Transform Birdhouse_Locator_IsolationTile01_MidPoint;
        public Transform Birdhouse_Locator_IsolationTile01_EndPoint;
        public Transform Birdhouse_Locator_IsolationTile02_Start;
        public Transform Birdhouse_Locator_IsolationTile02_EndPoint;
        public Transform Birdhouse_Locator_IsolationTile02_MidPoint;
        public Transform Birdhouse_Locator_IsolationTile03_Start;
        public Transform Birdhouse_Locator_IsolationTile03_EndPoint;
        public Transform Birdhouse_Locator_IsolationTile03_MidPoint;
        public Transform Birdhouse_Locator_IsolationTile04_Start;
        public Transform Birdhouse_Locator_IsolationTile04_EndPoint;
        public Transform Birdhouse_Locator_IsolationTile04_MidPoint;
        
        /// <summary>
        /// Two camera Animators, one general and one for the score view.
        /// </summary>
        public Animator CameraAnimator;
        public Animator ScoreCameraAnimator;
        
        public AudioSource BackgroundMusicAudioSource;
        /// <summary>
        /// Another GameObject reference, returned through the same UnityEngine.Object path as the
        /// components.
        /// </summary>
        public GameObject ConfettiGameObject;

        public Transform SwingTransform;
        public Animator SwingAnimator;
        
        /// <summary>
        /// Six drop positions on the score tree, each its own key rather than an indexed list.
        /// </summary>
        public Transform ScoreTree_DropPos1;
        public Transform ScoreTree_DropPos2;
        public Transform ScoreTree_DropPos3;
        public Transform ScoreTree_DropPos4;
        public Transform ScoreTree_DropPos5;
        public Transform ScoreTree_DropPos6;
        
        public Transform ScoreTree_Locator_Swing;
        public Transform Swing_TileAttachPoint;

        /// <summary>
        /// Narrator and general sound effect channels, kept separate from the background music and
        /// per-character audio sources.
        /// </summary>
        public AudioSource NarratorAudioSource;
        public AudioSource GeneralSfxAudioSource;

        /// <summary>
        /// Returns the field whose name equals lookupReference.Key, null for an unknown key, or the
        /// unassigned field's null value when the key is known but the inspector slot is empty.
        /// </summary>
        public override UnityEngine.Object GetObject(TimelineLookupReference lookupReference)
        {
            // Every case assigns this before breaking, and the default returns early, so it is
            // always set before the null check below.
            UnityEngine.Object foundObject;

            // A C# string switch compares with ordinal, case-sensitive equality: "tile1transform"
            // does not match "Tile1Transform" and lands in default.
            switch (lookupReference.Key)
            {
                // The cases follow the field declarations group by group; adding a field needs a
                // matching case here or it can never be looked up.
                case "ChickadeeTransform": foundObject = ChickadeeTransform; break;
                case "ChickadeeAnimator": foundObject = ChickadeeAnimator; break;
                case "ChickadeeAudioSource": foundObject = ChickadeeAudioSource; break;
                
                case "CuckooTransform": foundObject = CuckooTransform; break;
                case "CuckooAnimator": foundObject = CuckooAnimator; break;
                case "Cuckoo_ArmRoot": foundObject = Cuckoo_ArmRoot; break;
                case "Cuckoo_TileMountPoint": foundObject = Cuckoo_TileMountPoint; break;
                case "TileAudioSource": foundObject = TileAudioSource; break;
                
                // Tile cases run Transform then Animator for each number, 1 through 9, then the
                // bonus tile.
                case "Tile1Transform": foundObject = Tile1Transform; break;
                case "Tile1Animator": foundObject = Tile1Animator; break;
                case "Tile2Transform": foundObject = Tile2Transform; break;
                case "Tile2Animator": foundObject = Tile2Animator; break;
                case "Tile3Transform": foundObject = Tile3Transform; break;
                case "Tile3Animator": foundObject = Tile3Animator; break;
                case "Tile4Transform": foundObject = Tile4Transform; break;
                case "Tile4Animator": foundObject = Tile4Animator; break;
                case "Tile5Transform": foundObject = Tile5Transform; break;
                case "Tile5Animator": foundObject = Tile5Animator; break;
                case "Tile6Transform": foundObject = Tile6Transform; break;
                case "Tile6Animator": foundObject = Tile6Animator; break;
                case "Tile7Transform": foundObject = Tile7Transform; break;
                case "Tile7Animator": foundObject = Tile7Animator; break;
                case "Tile8Transform": foundObject = Tile8Transform; break;
                case "Tile8Animator": foundObject = Tile8Animator; break;
                case "Tile9Transform": foundObject = Tile9Transform; break;
                case "Tile9Animator": foundObject = Tile9Animator; break;
                case "BonusTileTransform": foundObject = BonusTileTransform; break;
                case "BonusTileAnimator": foundObject = BonusTileAnimator; break;

                case "BirdHouseAnimator": foundObject = BirdHouseAnimator; break;
                case "BirdHouse_Locator_BossTileStart01_Transform": foundObject = BirdHouse_Locator_BossTileStart01_Transform; break;
                case "BirdHouse_Locator_BossTileStart02_Transform": foundObject = BirdHouse_Locator_BossTileStart02_Transform; break;
                case "BirdHouse_Locator_BossTileStart03_Transform": foundObject = BirdHouse_Locator_BossTileStart03_Transform; break;
                
                case "Birdhouse_Locator_Chick_Transform": foundObject = Birdhouse_Locator_Chick_Transform; break;
                // These keys include the Birdhouse spelling with a lowercase h, unlike the
                // BirdHouse cases above, so callers must use each spelling exactly as written.
                case "Birdhouse_Locator_IsolationTile01_Start": foundObject = Birdhouse_Locator_IsolationTile01_Start; break;
                case "Birdhouse_Locator_IsolationTile01_MidPoint": foundObject = Birdhouse_Locator_IsolationTile01_MidPoint; break;
                case "Birdhouse_Locator_IsolationTile01_EndPoint": foundObject = Birdhouse_Locator_IsolationTile01_EndPoint; break;
                case "Birdhouse_Locator_IsolationTile02_Start": foundObject = Birdhouse_Locator_IsolationTile02_Start; break;
                case "Birdhouse_Locator_IsolationTile02_EndPoint": foundObject = Birdhouse_Locator_IsolationTile02_EndPoint; break;
                case "Birdhouse_Locator_IsolationTile02_MidPoint": foundObject = Birdhouse_Locator_IsolationTile02_MidPoint; break;
                case "Birdhouse_Locator_IsolationTile03_Start": foundObject = Birdhouse_Locator_IsolationTile03_Start; break;
                case "Birdhouse_Locator_IsolationTile03_EndPoint": foundObject = Birdhouse_Locator_IsolationTile03_EndPoint; break;
                case "Birdhouse_Locator_IsolationTile03_MidPoint": foundObject = Birdhouse_Locator_IsolationTile03_MidPoint; break;
                case "Birdhouse_Locator_IsolationTile04_Start": foundObject = Birdhouse_Locator_IsolationTile04_Start; break;
                case "Birdhouse_Locator_IsolationTile04_EndPoint": foundObject = Birdhouse_Locator_IsolationTile04_EndPoint; break;
                case "Birdhouse_Locator_IsolationTile04_MidPoint": foundObject = Birdhouse_Locator_IsolationTile04_MidPoint; break;
                
                case "CameraAnimator": foundObject = CameraAnimator; break;
                case "ScoreCameraAnimator": foundObject = ScoreCameraAnimator; break;
                
                case "BackgroundMusicAudioSource": foundObject = BackgroundMusicAudioSource; break;
                case "ConfettiGameObject": foundObject = ConfettiGameObject; break;

                case "SwingTransform": foundObject = SwingTransform; break;
                case "SwingAnimator": foundObject = SwingAnimator; break;
                
                // Drop position keys end in the digits 1 to 6; a key such as "ScoreTree_DropPos7"
                // has no case and goes to default.
                case "ScoreTree_DropPos1": foundObject = ScoreTree_DropPos1; break;
                case "ScoreTree_DropPos2": foundObject = ScoreTree_DropPos2; break;
                case "ScoreTree_DropPos3": foundObject = ScoreTree_DropPos3; break;
                case "ScoreTree_DropPos4": foundObject = ScoreTree_DropPos4; break;
                case "ScoreTree_DropPos5": foundObject = ScoreTree_DropPos5; break;
                case "ScoreTree_DropPos6": foundObject = ScoreTree_DropPos6; break;
                
                case "ScoreTree_Locator_Swing": foundObject = ScoreTree_Locator_Swing; break;
                case "Swing_TileAttachPoint": foundObject = Swing_TileAttachPoint; break;

                case "NarratorAudioSource": foundObject = NarratorAudioSource; break;
                case "GeneralSfxAudioSource": foundObject = GeneralSfxAudioSource; break;
                
                // Unknown key: logs and returns null at once, so the missing-reference message
                // below is not also logged for a key that was never recognized.
                default:
                    Debug.LogError($"Decoder key was not found: {lookupReference.Key}. Press the Update Decoder button in Lookup Table.");
                    return null;
            }

            // foundObject is typed UnityEngine.Object, so this uses Unity's overloaded equality,
            // which also treats a destroyed object as null, not only an empty inspector slot.
            if (foundObject == null)
            {
                // Logs only; execution continues and the null-equal reference is still returned,
                // leaving the caller to handle it.
                Debug.LogError($"Missing Reference: Assign {lookupReference.Key} in the WordBirdTesterDecoder inspector.");
            }
            
            // For a known, assigned key this is the inspector reference itself, typed as
            // UnityEngine.Object, so callers cast it to Transform, Animator, AudioSource or
            // GameObject as the key implies.
            return foundObject;
        }
    }
}
