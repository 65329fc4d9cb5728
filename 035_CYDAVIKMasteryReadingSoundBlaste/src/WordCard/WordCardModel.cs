/*
 * Holds the view settings passed in at construction, for the word card view to read.
 */
namespace CYDAVIK.Mastery.Reading.SoundBlaster.WordCard {
    class WordCardModel : IWordCardModel {
        public WordCardViewData ViewData { get; private set; }
        public WordCardModel(WordCardViewData viewData) {
            ViewData = viewData;
        }
    }
}
