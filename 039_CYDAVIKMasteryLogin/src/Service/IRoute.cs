/*
 * Contract for an action that runs with a string of route data.
 */
namespace CYDAVIK.MasteryLogin.Service
{
    public interface IRoute
    {
        void ExecuteRouteAction(string data);
    }
}
