/*
 * Options for what a sequence does when it ends.
 */
namespace CYDAVIK.Reading.TilesService.Data
{
    public enum SequenceEndOptions
    {
        Loop,
        ResetToIdleOnComplete,
        ClearTriggerButNoResetToIdleOnComplete,
    }
}
