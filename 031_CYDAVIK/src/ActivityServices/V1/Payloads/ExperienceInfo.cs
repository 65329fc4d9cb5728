/*
 * Plain data holder pairing an experience type string with an integer value.
 */
using CYDAVIK.ActivityServices.V1.Interfaces;

namespace CYDAVIK.ActivityServices.V1.Payloads
{
    public class ExperienceInfo : IExperienceInfo
    {
        public string Type { get; set; }
        public int Value { get; set; }
    }
}
