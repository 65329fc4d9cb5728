/*
 * Holds the star count read from the JSON key stars_earned.
 */
using Newtonsoft.Json;

namespace CYDAVIK.MasteryReadingWrapUpScreen.Data
{
    public class WrapUpScreenData
    {
        [JsonProperty("stars_earned")] public int Stars;
    }
}
