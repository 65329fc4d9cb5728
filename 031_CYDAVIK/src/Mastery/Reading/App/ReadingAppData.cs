/*
 * Carries app data, holding only the client version string in a public field.
 */
namespace CYDAVIK.Mastery.Reading.App
{
    public class ReadingAppData 
    {
        public string ClientVersion;
    }
}
