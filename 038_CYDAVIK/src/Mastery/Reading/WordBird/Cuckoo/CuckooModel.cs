using System.Collections.Generic;

namespace CYDAVIK.Mastery.Reading.WordBird.Cuckoo
{
    /// <summary>
    /// Holds the view configuration handed in at construction.
    /// </summary>
    internal class CuckooModel : ICuckooModel
    {
        public CuckooViewData ViewData { get; private set; }

        public CuckooModel(CuckooViewData viewData)
        {
            ViewData = viewData;
        }
    }

    /// <summary>
    /// View configuration of the cuckoo: the child path tiles are attached to, and animator parameter
    /// and tag names by CuckooAnimationNames member name (a member not listed uses its own name;
    /// DropTileFormat is a format string taking the tile number).
    /// </summary>
    internal class CuckooViewData
    {
        public string TileParentPath { get; set; }
        public Dictionary<string, string> AnimationNames { get; set; } = new Dictionary<string, string>();
    }
}
