using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SentenceShow.WordTile
{
    /// <summary>
    /// A word tile as a drop target sees it: its word, size, collider and the slot it sits in.
    /// </summary>
    internal interface ISentenceShowTile
    {
        string TileText { get; set; }
        TileSize Size { get; }
        Transform TileTransform { get; set; }
        BoxCollider Collider { get; set; }
        TileDropTarget CurrentTarget { get; set; }
        /// <summary>
        /// Sends the tile back to its spawn point; resolves when it has landed.
        /// </summary>
        IPromise ReturnToStart(bool removeCollider = false);
    }
}
