/*
 * Holds one cell's content as a type tag plus one value slot per type. ToString picks the slot
 * that matches Type, so a Text cell prints IntValue, while null slots and unknown types yield an
 * empty string.
 */
using System;

namespace CYDAVIK.WordLayouts.Widgets.LetterSoundCorrespondence
{
    public class CellValue
    {
        public CellType Type { get; set; }
        public int IntValue { get; set; }
        public string StringValue { get; set; }
        public string ImageAssetValue { get; set; }
        
        public override string ToString()
        {
            switch (Type)
            {
                case CellType.Empty: return string.Empty;
                case CellType.ImageAsset: return ImageAssetValue == null? string.Empty : ImageAssetValue;
                case CellType.Text: return IntValue.ToString();
                case CellType.Symbol: return StringValue == null ? string.Empty : StringValue;
                default: return string.Empty;
            }
        }
    }
}
