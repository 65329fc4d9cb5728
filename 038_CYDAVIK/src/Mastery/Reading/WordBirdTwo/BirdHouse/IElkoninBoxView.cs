/*
 * Declares the Elkonin box view: a tile parent and box collider, trackers for tile and light
 * placement, parents for merged and discarded tiles, and a light effect prefab.
 */
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.BirdHouse
{
    internal interface IElkoninBoxView : IView
    {
        Transform TileParent { get; }
        BoxCollider Collider { get; }
        
        Transform TilePlacementTracker { get; }
        Transform MergeTileParent { get; }
        Transform DiscardedTileParent { get; }
        Transform LightVfxParent { get; }
        Transform LightVfxPlacementTracker { get; }
        GameObject LightVfxPrefab { get; }
    }
}
