/*
 * Declares the bird house view as a set of scene references: animators, spawn and helper
 * positions, submit button on and off objects, slider end points and several lists of tile parents
 * for entry and exit moves. Every member is read-only, and the lists come from methods rather than
 * properties.
 */
using CYDAVIK.SpruceMVC.Interfaces;
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.BirdHouse
{
    internal interface IBirdHouseView : IView
    {
        GameObject RootObject { get; }
        Animator BirdHouseAnimator { get; }

        //Spawn Locations
        Transform ChickadeeSpawnLocation { get; }
        Transform CuckooSpawnLocation { get; }
        Transform SubmitButtonHelpingHandPos { get; }

        //Button on and off
        GameObject SubmitButtonColliderObject { get; }
        /// <summary>
        /// The submit button has separate on and off objects, each with its own renderer, and only
        /// the on side also exposes a glow particle system.
        /// </summary>
        GameObject SubmitButtonOnObject { get; }
        ParticleSystem SubmitButtonOnGlowEffect { get; }
        Renderer SubmitButtonOnGeo { get; }
        GameObject SubmitButtonOffObject { get; }
        Renderer SubmitButtonOffGeo { get; }
        
        //Slider
        Animator SliderAnimator { get; }
        Transform SliderLeftExtremePos { get; }
        Transform SliderRightExtremePos { get; }

        //Other items
        GameObject PendulumObject { get; }
        Transform PendulumHelpingHandPos { get; }
        GameObject GroundObject { get; }
        GameObject ElkoninBoxParent { get; }

        //Tile Drag
        Transform TileDragZParent { get; }

        // Tile Morph
        ParticleSystem TileMorphVfx { get; }

        //Tile Exit Outro
        List<Transform> DraggableTileParentTransforms();
        List<Transform> UnusedTileExitOutroParentTransforms();

        // Boss Tile Exit Intro
        List<Transform> DraggableBossTileParentTransforms();

        // Isolation Tile Exit Intro
        List<Transform> DraggableIsolationTrayTileEntryStartTransforms();
        /// <summary>
        /// Isolation tray tile entries are split into start, middle and end transform lists, each
        /// from its own call, plus one shared position tracker.
        /// </summary>
        List<Transform> DraggableIsolationTrayTileEntryMiddleTransforms();
        List<Transform> DraggableIsolationTrayTileEntryEndTransforms();
        Transform IsolationTrayTileEntryPositionTracker { get; }
    }
}
