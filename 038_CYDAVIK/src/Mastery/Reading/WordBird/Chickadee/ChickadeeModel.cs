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
    /// View configuration of the chickadee (its data sets none).
    /// </summary>
    internal class ChickadeeViewData
    {
    }
}
