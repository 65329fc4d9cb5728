/// <summary>
/// Chooses what PlaySoundAsync does when the same SoundConfig is already playing.
/// </summary>
public enum MultiPlayHandlingType
{
    /// <summary>
    /// When a sound is played, but that same Sound Config is already playing: running PlaySoundAsync with the same sound config is going to stop and restart the currently playing instances immediately with the brand new instance that you just played the same as if you were to call Stop on the existing ones and then play a new one yourself.
    /// </summary>
    Restart = 0,
    /// <summary>
    /// When a sound is played, but that same Sound Config is already playing: running PlaySoundAsync with the same sound config will play another instance of the same sound config SFX, with its own audio track and player conditions, along with the other instances already playing.
    /// </summary>
    PlayMultiple = 1,
    /// <summary>
    /// When a sound is played, but that same Sound Config is already playing: running PlaySoundAsync with the same sound config is going to ignore the request to start the new instance but leave the currently playing instances untouched.
    /// </summary>
    IgnoreMultiple = 2,
    ContinueUnique = IgnoreMultiple, // name the template services use
    AlwaysPlay = PlayMultiple, // name the tiles service uses
    DisableNewSound = IgnoreMultiple // name the book player uses
}
