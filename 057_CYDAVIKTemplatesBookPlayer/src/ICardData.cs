/*
 * Describes one page card: its id, asset key, first and last page flags, neighbouring page ids,
 * and settable seen, finished and persist flags.
 */
namespace CYDAVIK.TemplatesBookPlayer
{
    public interface ICardData
    {
        int Id { get; }
        string AddressableKey { get; }
        bool IsFirstPage { get; }
        bool IsLastPage { get; }
        int NextPageId { get; }
        int PreviousPageId { get; }
        bool HasSeen { get; set; }
        bool HasFinishedAll { get; set; }
        bool ShouldPersist { get; set; }
    }
}
