/*
 * Specialises the shared exhaustive random picker for 2D blurt colours, supplying
 * BlurtType2d.Random as its GetRandomElement value.
 */
using CYDAVIK.Reading.BlurtService.Shared;

namespace CYDAVIK.Reading.BlurtService.Blurt_2D
{
    public class Blurt2dRandomExhaustivePicker : RandomExhaustivePicker<BlurtType2d>
    {
        #region Properties

        protected override BlurtType2d GetRandomElement => BlurtType2d.Random;

        #endregion
    }
}
