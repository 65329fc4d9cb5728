namespace CYDAVIK.CoroutineServices.V1.Interfaces
{
    /// <summary>
    /// Names one running coroutine, to kill it or wait until it is done.
    /// </summary>
    public interface ICoroutineHandle
    {
    }
}
