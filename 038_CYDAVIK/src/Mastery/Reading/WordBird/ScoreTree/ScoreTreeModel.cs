/*
 * Holds the ScoreTreeViewData handed in at construction so the view can read its animator path,
 * reset trigger and locator formats in OnReady.
 */
using UnityEngine;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using CYDAVIK.Mastery.Reading.WordBird.PlayerData;
namespace CYDAVIK.Mastery.Reading.WordBird.ScoreTree
{

    internal class ScoreTreeModel : IScoreTreeModel
    {
        public ScoreTreeViewData ViewData { get; private set; }

        public ScoreTreeModel(ScoreTreeViewData viewData)
        {
            ViewData = viewData;
        }
    }
}
