/*
 * Declares a video analytics contract that follows a video from start to either completion or
 * cancellation, plus a shared cancel-reason value.
 */
namespace CYDAVIK.MasteryAnalyticsService.Video;

public static class VideoAnalyticsConstants {
    /// <summary>
    /// A ready-made cancelReason string for DispatchVideoCancelEvent.
    /// </summary>
    public const string CancelReasonPlayerSkip = "player_skip";
}//VideoAnalyticsConstants

public interface IVideoAnalyticsService {

    void DispatchVideoStartAnalyticsEvent(
        string videoId,
        string videoName,
        string videoUrl,
        int videoDuration
    );

    void DispatchVideoCompleteEvent();

    /// <summary>
    /// Reports the position where playback stopped, together with the reason for cancelling.
    /// </summary>
    void DispatchVideoCancelEvent(
        int videoPosition,
        string cancelReason
    );

}
