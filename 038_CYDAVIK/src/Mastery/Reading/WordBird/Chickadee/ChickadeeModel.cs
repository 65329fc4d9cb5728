using System.Collections.Generic;

namespace CYDAVIK.Mastery.Reading.WordBird.Chickadee
{
    /// <summary>
    /// Holds the view configuration handed in at construction.
    /// </summary>
    internal class ChickadeeModel : IChickadeeModel
    {
        public ChickadeeViewData ViewData { get; private set; }

        public ChickadeeModel(ChickadeeViewData viewData)
        {
            ViewData = viewData;
        }
    }

    /// <summary>
    /// View configuration of the chickadee: animator parameter and tag names by
    /// ChickadeeAnimationNames member name; a member not listed uses its own name.
    /// </summary>
    internal class ChickadeeViewData
    {
        public Dictionary<string, string> AnimationNames { get; set; } = new Dictionary<string, string>();
    }
}
