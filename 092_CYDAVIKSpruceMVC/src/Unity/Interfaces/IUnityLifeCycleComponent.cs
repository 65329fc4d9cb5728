using System;

namespace CYDAVIK.SpruceMVC.Unity.Interfaces
{
    /// <summary>
    /// Passes on the enable, disable and destroy messages of the GameObject it sits on.
    /// </summary>
    public interface IUnityLifeCycleComponent
    {
        event EventHandler Enabled;
        event EventHandler Disabled;
        event EventHandler Destroyed;
    }
}
