/*
 * Wraps one BoomboxViewData, fixed by the constructor, which the boombox view reads once when it
 * becomes ready.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared;
using JetBrains.Annotations;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.Boombox
{
    internal class BoomboxModel : IBoomboxModel
    {
        public BoomboxViewData ViewData { get; private set; }
        
        public BoomboxModel(BoomboxViewData viewData)
        {
            ViewData = viewData;
        }
    }
}
