using CYDAVIK.Reading.BlurtService.Shared;

namespace CYDAVIK.Reading.BlurtService.Blurt_3D
{
    public class Blurt3dRandomExhaustivePicker : RandomExhaustivePicker<BlurtType3d>
    {
        #region Properties

        /// <summary>
        /// Marks Random as the placeholder the picker treats apart from the real types.
        /// </summary>
        protected override BlurtType3d GetRandomElement => BlurtType3d.Random;

        /// <summary>
        /// The characters only: the word layouts' own types after Strawberry are asked for by name.
        /// </summary>
        protected override bool IsPickable(BlurtType3d value) => value > BlurtType3d.Random && value <= BlurtType3d.Strawberry;

        #endregion
    }
}
