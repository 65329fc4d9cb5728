namespace CYDAVIK.AudioServices.V1.Interfaces
{
    /// <summary>
    /// The configs of a bank's sounds, by name.
    /// </summary>
    public interface ISoundBank
    {
        ISoundConfig GetSoundConfig(string soundName);
        ISoundConfig[] GetAllConfigs();
    }
}
