/*
 * Holds the game and UI block events together, so code can take both from one object and release
 * both with one Dispose call.
 */
using System;

namespace CYDAVIK.TemplatesCommon.API.Events
{
    public sealed class InputBlockEvents : IDisposable
    {
        public GameBlockEvent GameBlockEvent { get; private set; }
        public UIBlockEvent UIBlockEvent { get; private set; }

        internal InputBlockEvents(GameBlockEvent gameBlockEvent, UIBlockEvent uiBlockEvent)
        {
            GameBlockEvent = gameBlockEvent;
            UIBlockEvent = uiBlockEvent;
        }

        /// <summary>
        /// Each event is disposed and then cleared, so a repeated Dispose does nothing further and
        /// both properties read null afterwards.
        /// </summary>
        public void Dispose()
        {
            GameBlockEvent?.Dispose();
            GameBlockEvent = null;

            UIBlockEvent?.Dispose();
            UIBlockEvent = null;
        }
    }
}
