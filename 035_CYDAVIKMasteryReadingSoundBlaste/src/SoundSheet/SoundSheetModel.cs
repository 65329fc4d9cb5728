/*
 * Carries the view configuration given at construction to the sound sheet view.
 */
using CYDAVIK.SpruceMVC.Core;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.SoundSheet
{
    internal class SoundSheetModel : ISoundSheetModel
    {
        public SoundSheetViewData ViewData { get; private set; }


        public SoundSheetModel(SoundSheetViewData viewData)
        {
            ViewData = viewData;
        }
    }
}
