/*
 * A disposable object that exposes the state configuration it holds.
 */
using System;

namespace CYDAVIK.ApplicationFramework
{
    public interface IStateContainer : IDisposable
    {
        StateConfiguration Configuration { get; }
    }
}
