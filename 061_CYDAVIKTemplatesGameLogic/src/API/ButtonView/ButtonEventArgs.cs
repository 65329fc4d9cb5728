/*
 * Event data for button submits carries no values; Empty is one shared, typed instance.
 */
using System;

namespace CYDAVIK.TemplatesGameLogic.API.ButtonView
{
    /// <summary>
    /// Sent with ButtonView.OnSubmit.
    /// </summary>
    public class ButtonEventArgs : EventArgs
    {
        public new static readonly ButtonEventArgs Empty = new ButtonEventArgs();
    }
}
