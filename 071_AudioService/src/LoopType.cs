/// <summary>
/// Copied from the SoundConfig to SoundPlayInstance.LoopType on each play; that field is read when a sound
/// completes, to decide whether it is cleared or restarted.
/// </summary>
public enum LoopType
{
    /// <summary>
    /// When a sound finishes playing completely, it doesn't replay.
    /// </summary>
    NoLoop = 0,
    /// <summary>
    /// When a sound finishes playing completely, it replays with a randomized pitch and duration when restarted.
    /// </summary>
    RandomPitch = 1,
    /// <summary>
    /// When a sound finishes playing completely, it's pitch and duration are preserved as when first played.
    /// </summary>
    SetPitch = 2,
    PlayOneShot = NoLoop, // name the template services use
    InfiniteLoop = SetPitch // name the book player uses
}
