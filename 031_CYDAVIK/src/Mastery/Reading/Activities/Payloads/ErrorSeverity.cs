/*
 * Severity levels for reported errors, with extra names aliasing CRITICAL.
 */
namespace CYDAVIK.Mastery.Reading.Activities.Payloads
{
    public enum ErrorSeverity
    {
        CRITICAL,
        ERROR,
        WARNING,
        /// <summary>
        /// Each alias has CRITICAL's value 0 and compares equal to it; Enum.ToString on that value
        /// may return any one of these names.
        /// </summary>
        Critical = CRITICAL, Fatal = CRITICAL, Unrecoverable = CRITICAL, Blocking = CRITICAL
    }
}
