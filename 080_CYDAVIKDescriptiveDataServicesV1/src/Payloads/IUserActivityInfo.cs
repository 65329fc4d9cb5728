/*
 * Contract for user-side activity data: play count, favorite flag, build number.
 */
namespace CYDAVIK.DescriptiveDataServices.V1.Payloads
{
    public interface IUserActivityInfo
    {
        int Plays { get; set; }
        bool IsFavorite { get; set; }
        int BuildId { get; set; }
    }
}
