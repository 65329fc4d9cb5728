/*
 * Lists three word blending styles, numbered implicitly 0 to 2 in declaration order.
 */
namespace CYDAVIK.Mastery.Reading.WordBirdTwo.GameData
{
    internal enum WordBlendingStyle
    {
        PhonemeReading,
        PartialBlending,
        Elongated
    }
}
