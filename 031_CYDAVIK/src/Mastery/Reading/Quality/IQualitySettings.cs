/*
 * Reports whether the device is low end and gives a video quality suffix.
 */
namespace CYDAVIK.Mastery.Reading.Quality
{
	public interface IQualitySettings
	{
		bool IsLowEndDevice();
		string GetVideoQualitySuffix();
	}
}
