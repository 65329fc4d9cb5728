/*
 * Default is 0, so an unset UIType reads as Default.
 */
namespace CYDAVIK.Mastery.Reading.Videos
{
    public enum UIType
    {
        Default,
        Custom
    }
}
