using System;
using System.Collections.Generic;

namespace CYDAVIK.TemplatesGameLogic.Interfaces
{
    /// <summary>
    /// Called when the player has been inactive; the default manager passes a CancellationToken and
    /// the delay before the prompt (an int).
    /// </summary>
    public delegate void InactivityAction(params object[] args);

    public interface IRoundInactivityManager : IDisposable
    {
        void Init(List<InactivityAction> callbacks, bool repeatLast = false);
        void Start();
        void Stop();
    }
}
