using System;

namespace CYDAVIK.TemplatesGameLogic.API.Events
{
    /// <summary>
    /// Raised by a workspace when its input changes, so the round can check IsInputValid again.
    /// </summary>
    public class InputChangeEventArgs : EventArgs
    {
        public new static readonly InputChangeEventArgs Empty = new InputChangeEventArgs();
    }
}
