/*
 * Pair of meter percentages copied from the server without clamping or scaling; the failure
 * fallback sets both to 0.
 */
namespace CYDAVIK.MasteryHub.Data
{
    public class DailyMeterInfo
    {
        public float PreviousPercentage { get; private set; }
        public float CurrentPercentage { get; private set; }

        public DailyMeterInfo(float previousPercentage, float currentPercentage)
        {
            PreviousPercentage = previousPercentage;
            CurrentPercentage = currentPercentage;
        }
    }
}
