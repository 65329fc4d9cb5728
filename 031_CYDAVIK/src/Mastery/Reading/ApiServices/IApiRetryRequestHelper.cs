/*
 * Retry settings: Setup stores a timeout and an attempt count, which the properties read back.
 */
namespace CYDAVIK.Mastery.Reading.ApiServices
{
	public interface IApiRetryRequestHelper
	{
		bool Enabled { get; }
		float TimeOutDuration { get; }
		int MaxAttempts { get; }

		void Setup(float timeOut, int attempts);
	}
}
