/*
 * Hands out a logger bound to the given tag.
 */
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.LogServices.V1.Interfaces;

namespace CYDAVIK.LogServices.V1.Interfaces
{
    public interface ILogServiceFactory
    {
        ILogService Create(string tag);
    }
}
