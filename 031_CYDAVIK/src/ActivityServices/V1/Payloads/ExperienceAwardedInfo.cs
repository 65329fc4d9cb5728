/*
 * Plain data holder for two integer counts: experience points and honor experience points.
 */
using CYDAVIK.ActivityServices.V1.Interfaces;

namespace CYDAVIK.ActivityServices.V1.Payloads
{
    public class ExperienceAwardedInfo : IExperienceAwardedInfo
    {
        public int ExperiencePoints { get; set; }
        public int HonorExperiencePoints { get; set; }
    }
}
