/*
 * Wraps the FTUE status reported by the hub; it is set once in the constructor.
 */
namespace CYDAVIK.MasteryHub.Data
{
    public class HubEventsInfo
    {
        public FtueStatus FtueStatus { get; private set; }

        public HubEventsInfo(FtueStatus ftueStatus)
        {
            FtueStatus = ftueStatus;
        }
    }
}
