/*
 * Declares the score tree view: root, animator and chickadee nest, spawn points for the chick, the
 * tile runner and the hide-and-seek tile, lists of nest baskets and drop locations, and a swing
 * locator.
 */
using CYDAVIK.SpruceMVC.Interfaces;
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.ScoreTree
{
    internal interface IScoreTreeView : IView
    {
        GameObject RootObject { get; }
        Animator ScoreTreeAnimator { get; }
        Transform ChickadeeNest { get; }

        Transform ChickSpawnLocation { get; }
        Transform TileRunnerSpawnLocation { get; }
        Transform TileHideAndSeekSpawnLocation { get; }
        
        List<Transform> NestBaskets { get; }
        List<Transform> DropLocations { get; }

        Transform SwingLocatorTransform { get; }
    }
}
