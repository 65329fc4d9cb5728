/*
 * Holds a sprite path and a text path that are set at construction and cannot change after that.
 */
namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Cards
{
    internal class CardViewData
    {
		public string SpritePath { get; private set; }
		public string TextPath { get; private set; }

		public CardViewData(string spritePath, string textPath)
        {
			SpritePath = spritePath;
			TextPath = textPath;
        }
    }
}
