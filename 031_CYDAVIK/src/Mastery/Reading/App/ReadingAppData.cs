using CYDAVIK.Mastery.ApplicationStateLoader.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.App
{
    /// <summary>
    /// Plain data holder with a public field.
    /// </summary>
    public class ReadingAppData 
    {
        public string ClientVersion;
    }
}
