/*
 * Cell content kinds; Empty is 0, so an unset CellType reads as Empty.
 */
namespace CYDAVIK.WordLayouts.Widgets.LetterSoundCorrespondence
{
    public enum CellType
    {
        Empty,
        Text,
        Symbol,
        ImageAsset
    }
}
