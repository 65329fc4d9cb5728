/*
 * Exposes scene objects of the world prefab to WordBirdWorldController, each filled by
 * InjectReference from its path under the prefab root, so the paths must match the prefab
 * hierarchy.
 */
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.GameWorld
{
    internal class WordBirdWorldView : View, IWordBirdWorldView
    {
        // The root GameObject of our world prefab.
        [InjectReference]
        public Transform Root { get; private set; }
        
        // Get main camera reference + associated camera properties.
        [InjectReference("WordBirdGameCamera_Prefab/Main_Camera")]
        public Camera WorldCamera { get; private set; }
        
        /// <summary>
        /// Same path as WorldCamera: the camera object also carries its Animator.
        /// </summary>
        [InjectReference("WordBirdGameCamera_Prefab/Main_Camera")]
        public Animator WorldCameraAnimator { get; private set; }
        
        /// <summary>
        /// ToggleReadAloudUi drives this Animator's Active bool and switches its GameObject on.
        /// </summary>
        [InjectReference("UICanvas/ReadOutLoud")]
        public Animator ReadOutLoudAnimator { get; private set; }
        
        /// <summary>
        /// Hidden whenever the score tree scene is shown.
        /// </summary>
        [InjectReference("HubRoom/HubRoomLights")]
        public Transform HubRoomLights { get; private set; }

        /// <summary>
        /// Parent for the instantiated bird house; houses are placed at its local origin.
        /// </summary>
        [InjectReference("BirdHouseSpawnLocation")]
        public Transform BirdHouseSpawnLocation { get; private set; }

        /// <summary>
        /// Parent of the score tree instance, switched on and off by ToggleScoreTree.
        /// </summary>
        [InjectReference("ScoreTreeScene")]
        public Transform ScoreTreeSceneParent { get; private set; }

        /// <summary>
        /// Gives the score tree its world position and rotation only; it is not the parent.
        /// </summary>
        [InjectReference("ScoreTreeSpawnLocation")]
        public Transform ScoreTreeSpawnLocation { get; private set; }
        
        [InjectReference("ScoreTreeScene/WordBirdScoreCamera_Prefab/Main_Camera")]
        public Camera ScoreTreeCamera { get; private set; }
        
        /// <summary>
        /// As with the world camera, one object supplies both Camera and Animator.
        /// </summary>
        [InjectReference("ScoreTreeScene/WordBirdScoreCamera_Prefab/Main_Camera")]
        public Animator ScoreTreeCameraAnimator { get; private set; }

        [InjectReference("WordTileSpawnLocation")]
        public Transform WordTileSpawnLocation { get; private set; }
        
        /// <summary>
        /// Parent for the cuckoo, which is placed at its local origin with identity local rotation.
        /// </summary>
        [InjectReference("CuckooSpawnLocation")]
        public Transform CuckooSpawnLocation { get; private set; }
        
        [InjectReference("ScoreTreeScene/VFX/Confetti_VFX")]
        public GameObject ConfettiGameObject { get; private set; }
        
        /// <summary>
        /// The swing prefab is instantiated here, out of view.
        /// </summary>
        [InjectReference("NotInUseLocation")]
        public Transform OutOfSightTransform { get; private set; }
        
        // Timeline Overrides
        [InjectReference("ChickadeeTimelineOverrideAudioSource")]
        public AudioSource ChickadeeTimelineOverrideAudioSource { get; private set; }
        
        [InjectReference("NarratorTimelineOverrideAudioSource")]
        public AudioSource NarratorTimelineOverrideAudioSource { get; private set; }
        
        [InjectReference("TileTimelineOverrideAudioSource")]
        public AudioSource TileTimelineOverrideAudioSource { get; private set; }
        
        [InjectReference("GeneralSfxTimelineOverrideAudioSource")]
        public AudioSource GeneralSfxTimelineOverrideAudioSource { get; private set; }
    }
}
