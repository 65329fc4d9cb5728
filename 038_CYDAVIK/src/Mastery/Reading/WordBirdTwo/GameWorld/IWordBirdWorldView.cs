/*
 * Declares the world view as scene references: the root, the world and score tree cameras each
 * with an animator, spawn points for the bird house, score tree, word tiles and cuckoo, confetti,
 * and an out-of-sight transform. It also holds four audio sources that override timeline audio for
 * the chickadee, narrator, tile and general effects.
 */
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.GameWorld
{
    internal interface IWordBirdWorldView : IView
    {
        Transform Root { get; }
        
        Camera WorldCamera { get; }
        Animator WorldCameraAnimator { get; }
        Animator ReadOutLoudAnimator { get; }
        Transform HubRoomLights { get; }

        Transform BirdHouseSpawnLocation { get; }

        Transform ScoreTreeSceneParent { get; }
        Transform ScoreTreeSpawnLocation { get; }
        Camera ScoreTreeCamera { get; }
        Animator ScoreTreeCameraAnimator { get; }
        
        Transform WordTileSpawnLocation { get; }
        Transform CuckooSpawnLocation { get; }
        GameObject ConfettiGameObject { get; }
        Transform OutOfSightTransform { get; }

        AudioSource ChickadeeTimelineOverrideAudioSource { get; }
        AudioSource NarratorTimelineOverrideAudioSource { get; }
        AudioSource TileTimelineOverrideAudioSource { get; }
        AudioSource GeneralSfxTimelineOverrideAudioSource { get; }
    }
}
