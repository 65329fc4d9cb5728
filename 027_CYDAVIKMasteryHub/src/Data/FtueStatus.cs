/*
 * FTUE stages, each given its wire name through EnumMember; the hub failure fallback reports
 * Completed.
 */
using System.Runtime.Serialization;
namespace CYDAVIK.MasteryHub.Data
{
    public enum FtueStatus
    {
        [EnumMember(Value = "intro")] Intro,
        [EnumMember(Value = "in_progress")] InProgress,
        [EnumMember(Value = "outro")] Outro,
        [EnumMember(Value = "completed")] Completed,
    }
}
