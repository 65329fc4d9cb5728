/*
 * Holds the BirdHouseViewData given at construction; BirdHouseView reads it as Model.ViewData in
 * OnReady.
 */
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Unity.Core;

namespace CYDAVIK.Mastery.Reading.WordBird.BirdHouse
{
    internal class BirdHouseModel : IBirdHouseModel
    {
        public BirdHouseViewData ViewData { get; private set; }

        public BirdHouseModel(BirdHouseViewData viewData)
        {
            ViewData = viewData;
        }
    }
}
