/*
 * Holds the BirdHouseViewData it was built with; only the constructor sets ViewData.
 */
namespace CYDAVIK.Mastery.Reading.WordBirdTwo.BirdHouse
{
    internal class BirdHouseModel : IBirdHouseModel {
        public BirdHouseViewData ViewData { get; private set; }

        public BirdHouseModel(BirdHouseViewData viewData) {
            ViewData = viewData;
        }
    }
}
