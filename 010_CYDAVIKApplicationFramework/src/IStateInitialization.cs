/*
 * Contract for a state whose setup runs asynchronously, returning an awaitable task.
 */
using System.Threading.Tasks;

namespace CYDAVIK.ApplicationFramework
{
    public interface IStateInitialization
    {
        Task Initialize();
    }
}
