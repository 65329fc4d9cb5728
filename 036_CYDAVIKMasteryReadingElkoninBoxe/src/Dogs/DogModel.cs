namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Dogs
{
    /// <summary>
    /// Holds the dog's view data.
    /// </summary>
    internal class DogModel : IDogModel
    {
        public DogViewData ViewData { get; private set; }

        public DogModel(DogViewData viewData)
        {
            ViewData = viewData;
        }
    }
}
